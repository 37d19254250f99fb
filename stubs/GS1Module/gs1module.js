// Stands in for the GS1 syntax engine's JS module, for this project: the element-string parsing is done by
// the npm package gs1-barcode-parser-mod, whose browser script (served as js/gs1-barcode-parser.js and loaded
// before this file) declares the global function parseBarcode.
(function () {
    "use strict";

    var GS = String.fromCharCode(29);

    function parse(elementString) {
        if (typeof parseBarcode !== "function") {
            throw new Error("GS1Module: parseBarcode is missing; load js/gs1-barcode-parser.js first " +
                "(run npm ci in stubs/GS1Module before building the client)");
        }
        try {
            return parseBarcode(elementString).parsedCodeItems;
        } catch (e) {
            // The parser throws plain strings.
            throw e instanceof Error ? e : new Error(String(e));
        }
    }

    // "^" marks FNC1: the leading one says the data is GS1 element data, every later one separates
    // elements and becomes the parser's group separator. The first AI must follow directly.
    function fromDataStr(dataStr) {
        if (typeof dataStr !== "string" || !/^\^\d/.test(dataStr)) {
            throw new Error("GS1Module: a data string must start with ^ followed by an AI");
        }
        return dataStr.slice(1).split("^").join(GS);
    }

    // Bracketed AI data, "(01)...(10)...": the parser reads this form itself and checks that the AIs it
    // finds are the bracketed ones.
    function fromAiDataStr(aiDataStr) {
        if (typeof aiDataStr !== "string" || !/^\(\d{2,4}\)/.test(aiDataStr)) {
            throw new Error("GS1Module: AI data must start with an AI in brackets, e.g. (01)");
        }
        return aiDataStr;
    }

    function createEncoder() {
        var lines = [];
        var validations = {};

        // Keeps the HRI of the last parse: "(AI) value", the value as the input held it (item.raw), so
        // dates stay YYMMDD digits and numbers stay unscaled digits. A failed parse leaves no lines.
        function set(convert, str) {
            lines = [];
            lines = parse(convert(str)).map(function (item) {
                return "(" + item.ai + ") " + item.raw;
            });
        }

        function trySet(convert, str) {
            try {
                set(convert, str);
                return true;
            } catch (e) {
                return false;
            }
        }

        return {
            init: function () {
            },
            setValidationEnabled: function (validation, enabled) {
                validations[validation] = !!enabled;
            },
            getHRI: function () {
                return lines.slice();
            },
            setDataStr: function (dataStr) {
                set(fromDataStr, dataStr);
            },
            trySetDataStr: function (dataStr) {
                return trySet(fromDataStr, dataStr);
            },
            setAiDataStr: function (aiDataStr) {
                set(fromAiDataStr, aiDataStr);
            },
            trySetAiDataStr: function (aiDataStr) {
                return trySet(fromAiDataStr, aiDataStr);
            }
        };
    }

    window.GS1Module = { createEncoder: createEncoder };
}());
