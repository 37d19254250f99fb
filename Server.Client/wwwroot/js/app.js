// Page scripts the client calls through JS interop.

// Collects what a keyboard-wedge scanner types outside input fields and hands it to the layout on Enter.
window.globalKeyListener = {
    init: function (dotNetRef) {
        let buffer = "";
        document.addEventListener("keydown", function (e) {
            const target = e.target;
            if (target && (target.tagName === "INPUT" || target.tagName === "TEXTAREA" || target.isContentEditable)) {
                return;
            }
            if (e.key === "Enter") {
                if (buffer.length > 0) {
                    const text = buffer;
                    buffer = "";
                    dotNetRef.invokeMethodAsync("OnTextInput", text);
                }
            } else if (e.key.length === 1) {
                buffer += e.key;
            }
        });
        document.addEventListener("visibilitychange", function () {
            if (document.visibilityState === "visible") {
                dotNetRef.invokeMethodAsync("OnAppResumed");
            }
        });
    }
};

window.playAudio = function (path) {
    new Audio(path).play().catch(function () { });
};
