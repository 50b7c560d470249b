// Functions of the desktop viewer called from .NET (Services/JS/*Provider.cs).

// Closing or reloading the window is cancelled and handed to .NET (DesktopScopeAppService.ConfirmCloseAsync),
// which asks about unsaved changes, removes this listener and quits.
window.before_unload = {
    listener: null,

    addListener(dotnetRef, confirmMethod) {
        this.removeListener();
        this.listener = e => {
            e.preventDefault();
            e.returnValue = false; // any value set here cancels the close in Electron
            dotnetRef.invokeMethodAsync(confirmMethod);
        };
        window.addEventListener('beforeunload', this.listener);
    },

    forceRefresh() {
        this.removeListener();
        location.reload();
    },

    removeListener() {
        if (this.listener) window.removeEventListener('beforeunload', this.listener);
        this.listener = null;
    }
};

// Links to other sites are opened by .NET (DesktopScopeAppService.HandleAnchorClick(url)) instead of this window.
window.anchor_click_handler = {
    listener: null,

    addListener(dotnetRef, handlerMethod) {
        this.removeListener();
        this.listener = e => {
            const anchor = e.target.closest('a[href]');
            if (!anchor) return;

            const url = new URL(anchor.href, location.href);
            if (url.origin === location.origin || !url.protocol.startsWith('http')) return;

            e.preventDefault();
            dotnetRef.invokeMethodAsync(handlerMethod, url.href);
        };
        document.addEventListener('click', this.listener, true);
    },

    removeListener() {
        if (this.listener) document.removeEventListener('click', this.listener, true);
        this.listener = null;
    }
};

// The workspace drawer sits on the left; its resizer is the right edge. Width goes to a CSS variable on <html>.
window.workspace_resizer = {
    resizer: null,
    onMouseDown: null,

    addResizeListener(resizeAreaId, resizerId, minWidth, maxPercentCoef, cssVar) {
        this.removeResizeListener();
        const area = document.getElementById(resizeAreaId);
        this.resizer = document.getElementById(resizerId);
        if (!area || !this.resizer) return;

        this.onMouseDown = event => utilities.startDrag(event, e => {
            const width = e.clientX - area.getBoundingClientRect().left;
            const maxWidth = window.innerWidth * maxPercentCoef;
            document.documentElement.style.setProperty(cssVar, Math.min(Math.max(width, minWidth), maxWidth) + 'px');
        });
        this.resizer.addEventListener('mousedown', this.onMouseDown);
    },

    removeResizeListener() {
        if (this.resizer && this.onMouseDown) this.resizer.removeEventListener('mousedown', this.onMouseDown);
        this.resizer = this.onMouseDown = null;
    }
};
