// Hotkeys for the elements with a given class (JsKeydownListeningProvider.cs).
// callbackMethod(keyCode, ctrl, shift, alt) is called for a listed key; Cmd counts as Ctrl.
window.keydown_listening = {
    listeners: {},

    addListener(targetClass, preventClass, dotnetRef, callbackMethod, keyCodes, ctrlKeyCodes, altKeyCodes, ctrlShiftKeyCodes) {
        this.removeListener(targetClass);

        const listener = e => {
            if (!e.target.closest('.' + targetClass)) return;
            if (preventClass && e.target.closest('.' + preventClass)) return;

            const ctrl = e.ctrlKey || e.metaKey;
            let codes;
            if (ctrl && e.shiftKey) codes = ctrlShiftKeyCodes;
            else if (ctrl) codes = ctrlKeyCodes;
            else if (e.altKey) codes = altKeyCodes;
            else if (!e.shiftKey) codes = keyCodes;
            if (!codes || !codes.includes(e.keyCode)) return;

            e.preventDefault();
            dotnetRef.invokeMethodAsync(callbackMethod, e.keyCode, ctrl, e.shiftKey, e.altKey);
        };

        document.addEventListener('keydown', listener);
        this.listeners[targetClass] = listener;
    },

    removeListener(targetClass) {
        const listener = this.listeners[targetClass];
        if (!listener) return;
        document.removeEventListener('keydown', listener);
        delete this.listeners[targetClass];
    }
};
