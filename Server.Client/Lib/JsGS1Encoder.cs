/*
 * Wraps a JavaScript GS1 encoder object through JS interop. Init must run first, because it stores
 * the object reference that every other method calls into. TryParseDataStr normalises the input,
 * feeds it to the encoder in two ways in turn, and turns the encoder's HRI lines into an
 * AI-to-value map.
 */
using Microsoft.JSInterop;
using Shared.Client.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Server.Client.Lib
{
    public partial class JsGS1Encoder : IGS1Encoder
    {
        private IJSRuntime _jsRuntime;
        private IJSObjectReference _jsGS1Encoder;

        public JsGS1Encoder(IJSRuntime jsRuntime)
        {
            _jsRuntime = jsRuntime;
        }

        public async Task<string[]> GetHRI()
        {
            return await _jsGS1Encoder.InvokeAsync<string[]>("getHRI");
        }

        public async Task Init()
        {
            _jsGS1Encoder = await _jsRuntime.InvokeAsync<IJSObjectReference>("GS1Module.createEncoder");
            await _jsGS1Encoder.InvokeVoidAsync("init");
            // Validation 1 is switched off straight after init, so later calls run with it off
            // unless it is re-enabled.
            await SetValidationEnabled(1, false);
        }

        public async Task SetAiDataStr(string aiDataStr)
        {
            await _jsGS1Encoder.InvokeVoidAsync("setAiDataStr", aiDataStr);
        }

        public async Task SetDataStr(string dataStr)
        {
            await _jsGS1Encoder.InvokeVoidAsync("setDataStr", dataStr);
        }

        public async Task SetValidationEnabled(int validation, bool enabled)
        {
            await _jsGS1Encoder.InvokeVoidAsync("setValidationEnabled", validation, enabled);
        }

        public async Task<Dictionary<string,string>> TryParseDataStr(string str)
        {
            // For non-URL input, any '^' is dropped, each GS (0x1D) becomes '^', and a leading '^'
            // is added: "01123\x1d10AB" becomes "^01123^10AB".
            if (!str.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                str = "^" + str.Replace('^'.ToString(), string.Empty).Replace('\x1d', '^');
            }

            // This is built from the already normalised string, so for non-URL input every
            // separator is gone: "^01123^10AB" becomes "0112310AB".
            string? aiDataStr = str.Replace('^'.ToString(), string.Empty).Replace('\u001d'.ToString(), string.Empty);

            // If the encoder accepts the string but yields no HRI, the second attempt still runs.
            if (await TrySetDataStr(str))
            {
                var hr = await this.GetHRI();
                if (hr.Length > 0)
                {
                    return ParseHri(hr);
                }
            }

            if (await TrySetAiDataStr(aiDataStr))
            {
                var hr = await this.GetHRI();
                if (hr.Length > 0)
                {
                    return ParseHri(hr);
                }
            }

            // An empty map means neither attempt produced HRI lines.
            return [];
        }

        /// <summary>
        /// Reads HRI lines such as "(01) 09521234543213" into a map from AI to value; lines
        /// without an AI in brackets are skipped.
        /// </summary>
        private static Dictionary<string, string> ParseHri(string[] hri)
        {
            var result = new Dictionary<string, string>();
            foreach (var line in hri)
            {
                var close = line.IndexOf(')');
                // close > 1 requires at least one character between the brackets, so "()x" is
                // skipped.
                if (line.StartsWith('(') && close > 1)
                {
                    // A repeated AI keeps the value from its last line.
                    result[line[1..close]] = line[(close + 1)..].Trim();
                }
            }
            return result;
        }

        public async Task<bool> TrySetAiDataStr(string dataStr)
        {
            return await _jsGS1Encoder.InvokeAsync<bool>("trySetAiDataStr", dataStr);
        }

        public async Task<bool> TrySetDataStr(string dataStr)
        {
            return await _jsGS1Encoder.InvokeAsync<bool>("trySetDataStr", dataStr);
        }
    }
}
