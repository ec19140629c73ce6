/*
 * Turns an argument array into a case-insensitive map from switch name to value. Each argument is
 * split on a leading "-", "--" or "/" and on the first "=" or ":". A switch with no inline value
 * is held as pending until a later argument settles it. A following plain argument becomes its
 * value. Another switch, or the end of the array, gives it "true" instead. For a name that
 * repeats, the first value is kept.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace SyteVia.Common
{
    [Serializable]
    public class CommandLineArgs
    {
        /// <summary>
        /// Stays null when args is null, which the indexer treats as an empty map.
        /// </summary>
        private StringDictionary _Parameters;

        public CommandLineArgs(string[] args)
        {
            if (args != null)
            {
                _Parameters = new StringDictionary();
                // Split with a limit of 3 gives the case: "-name=x" becomes ["", "name", "x"],
                // "--verbose" becomes ["", "verbose"], and "x" stays ["x"]. The limit keeps
                // "-path=C:\dir" as ["", "path", "C:\dir"], so the drive colon is not split.
                var spliter = new Regex("^-{1,2}|^/|=|:", RegexOptions.IgnoreCase | RegexOptions.Compiled);

                // Strips at most one quote mark from each end, so "\"a b\"" becomes "a b".
                var remover = new Regex("^['\"]?(.*?)['\"]?$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                string parameter = null;
                foreach (string txt in args)
                {
                    // The value of a pending switch is kept whole, so "C:\file" stays one piece.
                    string[] parts = (parameter != null && !txt.StartsWith("-") && !txt.StartsWith("/")) ? new string[] { txt } : spliter.Split(txt, 3);
                    // One part is a plain value, two parts is a switch without an inline value,
                    // and three parts is a switch with its value.
                    switch (parts.Length)
                    {
                        case 1:
                            // A plain value with no pending switch is dropped.
                            if (parameter != null)
                            {
                                // Only the first value for a name is stored; later duplicates are
                                // ignored.
                                if (!_Parameters.ContainsKey(parameter))
                                {
                                    parts[0] = remover.Replace(parts[0], "$1");
                                    _Parameters.Add(parameter, parts[0]);
                                }
                                parameter = null;
                            }

                            break;
                        case 2:
                            // A new switch arrived while one was still pending, so the earlier one
                            // is treated as a flag.
                            if (parameter != null)
                            {
                                if (!_Parameters.ContainsKey(parameter))
                                    _Parameters.Add(parameter, "true");
                            }
                            parameter = parts[1];

                            break;
                        case 3:
                            if (parameter != null)
                            {
                                if (!_Parameters.ContainsKey(parameter))
                                    _Parameters.Add(parameter, "true");
                            }
                            parameter = parts[1];

                            // The name is checked again because parameter now refers to the new
                            // switch, not the old pending one.
                            if (!_Parameters.ContainsKey(parameter))
                            {
                                parts[2] = remover.Replace(parts[2], "$1");
                                _Parameters.Add(parameter, parts[2]);
                            }

                            parameter = null;

                            break;
                    }
                }

                // A switch that ends the list without a value is stored as "true".
                if (parameter != null)
                {
                    if (!_Parameters.ContainsKey(parameter))
                        _Parameters.Add(parameter, "true");
                }
            }
        }

        /// <summary>
        /// StringDictionary keys ignore case. A missing switch returns null, and so does any lookup
        /// when args was null, since no dictionary was made.
        /// </summary>
        public string this[string Param]
        {
            get
            {
                return (_Parameters == null ? null : _Parameters[Param]);
            }
        }
    }
}
