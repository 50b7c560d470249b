// Functions of the Atlas UI library called from .NET (Services/JS/*Provider.cs).

window.utilities = {
    setFocusById(id, select) {
        const element = document.getElementById(id);
        if (!element) return;
        element.focus();
        if (select && element.select) element.select();
    },

    scrollToTop(className) {
        for (const element of document.getElementsByClassName(className)) element.scrollTop = 0;
    },

    scrollToBottom(className) {
        for (const element of document.getElementsByClassName(className)) element.scrollTop = element.scrollHeight;
    },

    isSystemDarkMode() {
        return window.matchMedia('(prefers-color-scheme: dark)').matches;
    },

    async copyText(text) {
        try {
            await navigator.clipboard.writeText(text);
            return true;
        } catch {
            return false;
        }
    },

    async downloadFileFromStream(fileName, streamRef) {
        const buffer = await streamRef.arrayBuffer();
        const url = URL.createObjectURL(new Blob([buffer]));
        const anchor = document.createElement('a');
        anchor.href = url;
        anchor.download = fileName ?? '';
        anchor.click();
        anchor.remove();
        URL.revokeObjectURL(url);
    },

    // Follows the mouse from a mousedown on a resizer until the button is released.
    startDrag(event, onMove, onEnd) {
        event.preventDefault();
        const onUp = e => {
            window.removeEventListener('mousemove', onMove);
            window.removeEventListener('mouseup', onUp);
            if (onEnd) onEnd(e);
        };
        window.addEventListener('mousemove', onMove);
        window.addEventListener('mouseup', onUp);
    }
};

// The markup panel sits on the right; its resizer is the left edge.
// Width goes to a CSS variable on <html>; a panel dragged below half of minWidth is closed.
window.markup_panel_resizer = {
    area: null,
    resizer: null,
    onMouseDown: null,

    addResizeListener(resizeAreaId, resizerId, minWidth, maxPercentCoef, cssVar, dotnetRef, methodName, isOpen) {
        this.removeResizeListener();
        this.area = document.getElementById(resizeAreaId);
        this.resizer = document.getElementById(resizerId);
        if (!this.area || !this.resizer) return;

        this.toggleMarkupPanel(isOpen);
        this.onMouseDown = event => utilities.startDrag(event,
            e => {
                const width = this.area.getBoundingClientRect().right - e.clientX;
                const open = width >= minWidth / 2;
                this.toggleMarkupPanel(open);
                if (open) {
                    const maxWidth = window.innerWidth * maxPercentCoef;
                    document.documentElement.style.setProperty(cssVar, Math.min(Math.max(width, minWidth), maxWidth) + 'px');
                }
            },
            () => dotnetRef.invokeMethodAsync(methodName, this.isOpen()));
        this.resizer.addEventListener('mousedown', this.onMouseDown);
    },

    isOpen() {
        return !this.area.classList.contains('markup-panel-closed');
    },

    toggleMarkupPanel(newState) {
        if (this.area) this.area.classList.toggle('markup-panel-closed', !newState);
    },

    removeResizeListener() {
        if (this.resizer && this.onMouseDown) this.resizer.removeEventListener('mousedown', this.onMouseDown);
        this.area = this.resizer = this.onMouseDown = null;
    }
};

// Splitter above the warnings grid: the grid (#resizeAreaId) is below the editor and its resizer is its top edge.
// The grid's top edge cannot go above the bottom edge of #topBoundId.
window.pvsgrid_resizer = {
    resizer: null,
    onMouseDown: null,

    addResizeListener(resizeAreaId, resizerId, minHeight, initHeight, topBoundId) {
        this.removeResizeListener();
        const area = document.getElementById(resizeAreaId);
        this.resizer = document.getElementById(resizerId);
        if (!area || !this.resizer) return;

        area.style.height = initHeight + 'px';
        this.onMouseDown = event => utilities.startDrag(event, e => {
            const bottom = area.getBoundingClientRect().bottom;
            const topBound = document.getElementById(topBoundId);
            const maxHeight = topBound ? bottom - topBound.getBoundingClientRect().bottom : bottom;
            area.style.height = Math.max(minHeight, Math.min(bottom - e.clientY, maxHeight)) + 'px';
        });
        this.resizer.addEventListener('mousedown', this.onMouseDown);
    },

    removeResizeListener() {
        if (this.resizer && this.onMouseDown) this.resizer.removeEventListener('mousedown', this.onMouseDown);
        this.resizer = this.onMouseDown = null;
    }
};

// Column resizers: elements with class resizersClass inside the header cells.
// When a drag ends, callbackMethod gets the widths (px) of all header cells in DOM order.
window.table_columns_resizer = {
    onMouseDown: null,

    addResizeListener(tableClass, resizersClass, minWidth, dotnetRef, callbackMethod) {
        this.removeResizeListener();
        this.onMouseDown = event => {
            const resizer = event.target.closest('.' + resizersClass);
            const container = resizer && resizer.closest('.' + tableClass);
            if (!container) return;

            const cell = resizer.closest('th');
            const startX = event.clientX;
            const startWidth = cell.getBoundingClientRect().width;
            utilities.startDrag(event,
                e => cell.style.width = Math.max(minWidth, startWidth + e.clientX - startX) + 'px',
                () => dotnetRef.invokeMethodAsync(callbackMethod,
                    table_columns.headerCells(container).map(th => th.getBoundingClientRect().width)));
        };
        document.addEventListener('mousedown', this.onMouseDown);
    },

    removeResizeListener() {
        if (this.onMouseDown) document.removeEventListener('mousedown', this.onMouseDown);
        this.onMouseDown = null;
    }
};

window.table_columns = {
    // Scales the header cells so that their widths add up to targetWidth (in % when percents, else px),
    // none narrower than minWidth px, sets them and returns { key: width }, key = data-column of the cell or its index.
    fixColumnsSize(tableClass, minWidth, targetWidth, percents) {
        const container = document.querySelector('.' + tableClass);
        if (!container) return {};

        const cells = this.headerCells(container);
        const widths = cells.map(th => th.getBoundingClientRect().width);
        const total = widths.reduce((sum, width) => sum + width, 0);
        if (total === 0) return {};

        const min = percents ? minWidth * targetWidth / total : minWidth;
        const result = {};
        cells.forEach((th, index) => {
            const width = Math.max(min, widths[index] * targetWidth / total);
            th.style.width = width + (percents ? '%' : 'px');
            result[th.dataset.column || String(index)] = width;
        });
        return result;
    },

    // Header cells of the first header row of the element with class tableClass (a table or a grid around one).
    headerCells(container) {
        return Array.from(container.querySelectorAll('thead tr:first-child > th'));
    }
};
