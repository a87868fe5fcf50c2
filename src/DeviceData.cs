/*
 * Wraps one element of a device database XML document and reads typed values from it. Property and
 * section lookups run namespace-qualified XPath queries against the wrapped element. When
 * inheritance is requested, the same query is repeated on the ancestors found by GetParentData, so
 * a lower element can take values defined higher up. Every typed GetProperty overload goes through
 * the string overload, which uses GetPropertyElement. The typed overloads then parse the text and
 * fall back to the caller's default when the value is absent or fails to parse, logging through
 * Trace. Each section a lookup returns is a new DeviceData sharing the same ConversionContext.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Xml;

namespace LvConverter
{
    public class DeviceData
    {
        /// <summary>
        /// Only the element reference is stored, so lookups always run against the live document
        /// and see any later edits to it.
        /// </summary>
        public DeviceData(ConversionContext context, XmlElement xeData)
        {
            Context = context;
            _xeData = xeData;
        }

        public ConversionContext Context { get; set; }

        //
        // Gets device data node that is parent of this device data or null if none
        //

        public DeviceData GetParentData()
        {
            // Steps up two levels at once, so the ancestor loops in the lookup methods move from
            // the wrapped element to its grandparent. The result is null when the grandparent is
            // not an XmlElement, for example when it is the XmlDocument node, and that ends those
            // loops.
            DeviceData parData = null;
            if (_xeData.ParentNode != null)
            {
                // First parent is 'properties', second parent is the actual device
                
                if (_xeData.ParentNode.ParentNode is XmlElement xeParDevice)
                {
                    parData = new DeviceData(Context, xeParDevice);
                }
            }

            return parData;
        }

        // Recursive search for data section, returns null if none found
        public DeviceData GetData(string nameCollection, string nameObject, string name)
		{
            // Inheritance is off here, so only this element's own sections are searched and
            // ancestors are never consulted.
            return GetData(nameCollection, nameObject, name, false);
		}

        // Recursive search for data section, returns null if none found
        // Iterations can be controlled when bInherit is set to false
        public DeviceData GetData(string nameCollection, string nameObject, string name, bool bInherit)
        {
            DeviceData data = null;
            // The query has the shape d:<collection>/d:<object>[@name=<literal>], relative to the
            // wrapped element. The name goes through PrepareXPathFilterValue so that an apostrophe
            // in it cannot close the quoted literal.
            string xpath = "d:" + nameCollection + "/d:" + nameObject + "[@name=" + PrepareXPathFilterValue(name) + "]";
            // The first match wins, checking this element first and then each grandparent, nearest
            // first. With bInherit false, the else branch leaves after the first pass.
            for (DeviceData dd = this; dd != null; dd = dd.GetParentData())
            {
                if (dd.XmlData.SelectSingleNode(xpath, NamespaceManager) is XmlElement eObject)
                {
                    data = new DeviceData(Context, eObject);
                    break;
                }
                else if (!bInherit)
                {
                    // Exit loop immediatelly
                    break;
                }
            }
            return data;
        }

        // Recursive search for all data sections, returns empty array if none
        // Iterations can be controlled when bInherit is set to false
        public DeviceData[] GetAllData(string nameCollection, string nameObject, bool bInherit)
        {
            // Keyed by the name attribute, so a section found closer to this element hides a
            // same-named one on an ancestor, because this element is visited first. Elements
            // without the attribute all get the empty string as key, so only the first of them is
            // kept.
            Dictionary<string, DeviceData> dictData = new Dictionary<string, DeviceData>();
            string xpath = "d:" + nameCollection + "/d:" + nameObject;
            for (DeviceData dd = this; dd != null; dd = dd.GetParentData())
            {
                XmlNodeList listNodes = dd.XmlData.SelectNodes(xpath, NamespaceManager);
                foreach (XmlNode xn in listNodes)
                {
                    if (xn is XmlElement eObject)
                    {
                        string sName = eObject.GetAttribute("name");
                        if (!dictData.ContainsKey(sName))
                        {
                            dictData[sName] = new DeviceData(Context, eObject);
                        }
                    }
                }

                // Unlike GetData, the stop check runs after the whole level has been collected, so
                // with bInherit false all of this element's own sections are still returned.
                if (!bInherit)
                {
                    // Exit loop immediatelly
                    break;
                }
            }

            // With no matches the result is a zero-length array, never null.
            DeviceData[] data = new DeviceData[dictData.Count];
            int x = 0;
            foreach (DeviceData dd in dictData.Values)
            {
                data[x++] = dd;
            }
            return data;
        }

        /// <summary>
        /// Checks only this element's own properties, never those of ancestors.
        /// </summary>
        public bool PropertyExists(string name)
        {
            return (GetPropertyElement(name, false) != null);
        }
        public bool PropertyExists(string name, bool bInherit)
        {
            return (GetPropertyElement(name, bInherit) != null);
        }

        /// <summary>
        /// Required and not inherited: a missing property is written to Trace and defVal is
        /// returned.
        /// </summary>
        public string GetProperty(string name, string defVal)
        {
            return GetProperty(name, defVal, false, false);
        }
        /// <summary>
        /// Same lookup as GetProperty, but a missing property is not traced.
        /// </summary>
        public string GetPropertyOpt(string name, string defVal)
        {
            return GetProperty(name, defVal, true, false);
        }
        public string GetProperty(string name, string defVal, bool bOptional, bool bInherit)
        {
            string tmpVal = defVal;
            XmlElement eProperty = GetPropertyElement(name, bInherit);
            if (eProperty != null)
            {
                // If the tag has no text the default value is kept.
                // Note that we do not trim the data to allow evaluating whitespace strings
                if (eProperty.FirstChild is XmlText tx)
                {
                    // Only a text node as the first child counts; a CDATA section, a child element
                    // or an empty tag all keep defVal.
                    tmpVal = tx.Value;
                }
            }
            else
            {
                // Only absence is traced; a property that is present but has no text returns
                // defVal silently.
                if (!bOptional)
                {
                    Trace.WriteLine("Device database property '" + name + "' not found");
                }
            }

            return tmpVal;
        }

        public int GetProperty(string name, int defVal)
        {
            return GetProperty(name, defVal, false, false);
        }
        public int GetPropertyOpt(string name, int defVal)
        {
            return GetProperty(name, defVal, true, false);
        }
        public int GetProperty(string name, int defVal, bool bOptional, bool bInherit)
        {
            int tmpVal = defVal;
            // The empty-string default lets the check below treat missing or empty text the same
            // way, returning defVal without any parsing.
            string sVal = GetProperty(name, string.Empty, bOptional, bInherit);
            if (!string.IsNullOrEmpty(sVal))
            {
                // We better check for failed conversion
                if (!int.TryParse(sVal, out tmpVal))
                {
                    // A failed TryParse leaves 0 in the out value, so defVal must be restored
                    // here. Example: "12a" gives defVal plus a trace line, while "42" gives 42.
                    tmpVal = defVal;
                    Trace.WriteLine("Device database property '" + name + "' invalid integer");
                }
            }

            return tmpVal;
        }

        public double GetProperty(string name, double defVal)
        {
            return GetProperty(name, defVal, false, false);
        }
        public double GetPropertyOpt(string name, double defVal)
        {
            return GetProperty(name, defVal, true, false);
        }
        public double GetProperty(string name, double defVal, bool bOptional, bool bInherit)
        {
            double tmpVal = defVal;
            string sVal = GetProperty(name, string.Empty, bOptional, bInherit);
            // Parsing uses the invariant culture with NumberStyles.Any, so "1.5" reads as 1.5 on
            // every machine, and "1,000.5" reads as 1000.5 because thousands separators are
            // allowed.
            if (!string.IsNullOrEmpty(sVal))
            {
                // We better check for failed conversion
                if (!double.TryParse(sVal, NumberStyles.Any, CultureInfo.InvariantCulture, out tmpVal))
                {
                    // Restored because a failed TryParse leaves 0 rather than defVal.
                    tmpVal = defVal;
                    Trace.WriteLine("Device database property '" + name + "' invalid double");
                }
            }

            return tmpVal;
        }

        public bool GetProperty(string name, bool defVal)
        {
            return GetProperty(name, defVal, false, false);
        }
        public bool GetPropertyOpt(string name, bool defVal)
        {
            return GetProperty(name, defVal, true, false);
        }
        public bool GetProperty(string name, bool defVal, bool bOptional, bool bInherit)
        {
            bool tmpVal = defVal;
            // bool.TryParse accepts only "true" or "false" in any letter case, so values such as
            // "1" or "yes" fall back to defVal with a trace line.
            string sVal = GetProperty(name, string.Empty, bOptional, bInherit);
            if (!string.IsNullOrEmpty(sVal))
            {
                // We better check for failed conversion
                if (!bool.TryParse(sVal, out tmpVal))
                {
                    tmpVal = defVal;
                    Trace.WriteLine("Device database property '" + name + "' invalid boolean");
                }
            }

            return tmpVal;
        }

        /// <summary>
        /// Required, non-inheriting wrapper for the comma-separated integer array overload.
        /// </summary>
        public int[] GetProperty(string name, int[] defVal)
        {
            return GetProperty(name, defVal, false, false);
        }
        public int[] GetPropertyOpt(string name, int[] defVal)
        {
            return GetProperty(name, defVal, true, false);
        }

        /// <summary>
        /// The first character of the value names its own separator. Example: "|a|b" gives
        /// {"a","b"} and ";x" gives {"x"}, while a one-character value such as "|" gives a single
        /// empty string. No piece can fail to parse here.
        /// </summary>
        public string[] GetProperty(string name, string[] defVal, bool bOptional, bool bInherit)
        {
            string[] tmpVal = defVal;
            string sVal = GetProperty(name, string.Empty, bOptional, bInherit);
            if (!string.IsNullOrEmpty(sVal))
            {
                // First character is the separator
                char sep = sVal[0];
                tmpVal = sVal.Substring(1).Split(sep);
            }

            return tmpVal;
        }

        public int[] GetProperty(string name, int[] defVal, bool bOptional, bool bInherit)
        {
            int[] tmpVal = defVal;
            string sVal = GetProperty(name, string.Empty, bOptional, bInherit);
            if (!string.IsNullOrEmpty(sVal))
            {
                // Pieces are always split on commas. Example: "1,2,3" gives {1,2,3}.
                string[] substr = sVal.Split(',');
                int[] ints = new int[substr.Length];

                // We better check for failed conversion
                int x = 0;
                for (; x < substr.Length; x++)
                {
                    if (!int.TryParse(substr[x], out ints[x]))
                    {
                        Trace.WriteLine("Device database property '" + name + "' invalid integer array");
                        break;
                    }
                }

                // x reaches the length only when every piece parsed. One bad piece, including the
                // empty piece in "1,,2", keeps defVal whole instead of returning a partly filled
                // array.
                if (x == substr.Length)
                {
                    tmpVal = ints;
                }
            }

            return tmpVal;
        }


        public double[] GetProperty(string name, double[] defVal, bool bOptional, bool bInherit)
        {
            double[] tmpVal = defVal;
            string sVal = GetProperty(name, string.Empty, bOptional, bInherit);
            if (!string.IsNullOrEmpty(sVal))
            {
                // Follows the same all-or-nothing rule as the integer array. Each comma-separated
                // piece is parsed with the invariant culture and NumberStyles.Any, and any failure
                // returns defVal.
                string[] substr = sVal.Split(',');
                double[] doubles = new double[substr.Length];

                // We better check for failed conversion
                int x = 0;
                for (; x < substr.Length; x++)
                {
                    if (!double.TryParse(substr[x], NumberStyles.Any, CultureInfo.InvariantCulture, out doubles[x]))
                    {
                        Trace.WriteLine("Device database property '" + name + "' invalid integer array");
                        break;
                    }
                }

                if (x == substr.Length)
                {
                    tmpVal = doubles;
                }
            }

            return tmpVal;
        }

        public T GetProperty<T>(string name, Enum defVal)
        {
            return GetProperty<T>(name, defVal, false, false);
        }
        public T GetPropertyOpt<T>(string name, Enum defVal)
        {
            return GetProperty<T>(name, defVal, true, false);
        }
        /// <summary>
        /// Parsing uses defVal's runtime enum type, not T, and the final cast requires T to be
        /// exactly that type.
        /// </summary>
        public T GetProperty<T>(string name, Enum defVal, bool bOptional, bool bInherit)
        {
            if (typeof(T).IsEnum == false)
            {
                throw new ArgumentException("Type must be Enum", nameof(T));
            }

            object tmpVal = defVal;
            string sVal = GetProperty(name, string.Empty, bOptional, bInherit);
            if (!string.IsNullOrEmpty(sVal))
            {
                // We better check for failed conversion
                try
                {
                    // Enum.Parse accepts a member name or a numeric string, case-sensitively. On
                    // failure the exception message is traced and defVal is kept.
                    tmpVal = Enum.Parse(defVal.GetType(), sVal);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Device database property '" + name + "' invalid enum");
                    Trace.WriteLine(e.Message);
                }
            }

            return (T)tmpVal;
        }

        public XmlElement GetPropertyElement(string name, bool bInherit)
        {
            XmlElement eProperty = null;

            // Properties are d:property elements under a d:properties child of the wrapped
            // element, matched by their name attribute.
            string xpath = "d:properties/d:property[@name='" + name + "']";
            // With bInherit set, the search climbs through grandparents until one matches;
            // otherwise it stops after this element. Null means no visited level had the property.
            for (DeviceData dd = this; dd != null; dd = dd.GetParentData())
            {
                eProperty = dd.XmlData.SelectSingleNode(xpath, NamespaceManager) as XmlElement;
                if (eProperty != null || !bInherit)
                {
                    // Exit loop immediately
                    break;
                }
            }

            return eProperty;
        }

        public ConversionQuality GetConversionQuality()
        {
            // Optional and not inherited, so a device without this property yields Unknown with no
            // trace line.
            return GetProperty<ConversionQuality>("conversionquality", ConversionQuality.Unknown, 
                true, false);
        }

        //
        // Prepare XPath string filter value for XML search similar to EvalVariable in XSLT
        // 
        public string PrepareXPathFilterValue(string str)
        {
            // Format XPath filter expression - if the value contains apostrophe use 'concat' function
            string[] parts = str.Split('\'');
            // An apostrophe cannot appear inside an apostrophe-quoted XPath literal, so the pieces
            // are joined with concat around a double-quoted "'". For x'y the result has the form
            // concat(concat('X',"'"),'y'), where X is the encoded first piece. A value without an
            // apostrophe is simply encoded and quoted.
            if (parts.Length > 1)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int x = 0; x < (parts.Length - 1); x++)
                {
                    sb.Append("concat(concat('");
                    sb.Append(LvConverterUtilities.XmlPathEncode(parts[x]));
                    sb.Append("',\"'\"),");
                }
                sb.Append("'");
                sb.Append(parts[parts.Length - 1]);
                sb.Append("'");
                // Each pass of the first loop leaves one concat call open, so one closing
                // parenthesis per apostrophe balances the expression.
                for (int x = 0; x < (parts.Length - 1); x++)
                {
                    sb.Append(")");
                }

                str = sb.ToString();
            }
            else
            {
                str = "'" + LvConverterUtilities.XmlPathEncode(str) + "'";
            }
            return str;
        }

        public XmlElement XmlData => _xeData;

        protected XmlElement _xeData;
        protected XmlNamespaceManager _namespaceMan;

        protected XmlNamespaceManager NamespaceManager 
        {
            get
            {
                // Built once per instance on first use. Binding prefix d to the root element's
                // namespace is what lets the d: steps in every query match. Each returned section
                // is a new DeviceData, so each gets its own manager.
                if (_namespaceMan == null)
                {
                    _namespaceMan = new XmlNamespaceManager(_xeData.OwnerDocument.NameTable);
                    _namespaceMan.AddNamespace("d", _xeData.OwnerDocument.DocumentElement.NamespaceURI);
                }
                return _namespaceMan;
            }
        }
    }
}
