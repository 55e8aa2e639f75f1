/*
 * Reads and writes settings in one XML file laid out as configuration/component/section path/key,
 * where the component name comes from a ProductComponents value. Every public method reloads the
 * file from disk, so nothing is cached, and write methods save the whole document after changing
 * it. Section names are written with backslashes and turned into XPath steps; names are checked by
 * IsValid and lowercased, and CreateElement builds any missing elements along a path. Reads fall
 * back to a default or null on failure, while writes return an empty string on success and a
 * message otherwise. Fixed lists keep item elements newest first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Automation.Common.Configuration
{
    public class UserConfiguration
    {
        /// <summary>
        /// Separates nested section names in caller input, e.g. "commonsettings\logsettings"; each
        /// method replaces it with '/' for the element path.
        /// </summary>
        private const char SectionSeperator = '\\';

        /// <summary>
        /// This stores the config file path for the current module.
        /// </summary>
        public static string UserConfigurationFilePath
        {
            get
            {
                // Rebuilt on every read, so a new file name takes effect on the next call;
                // Path.Combine returns the second argument when it is rooted, so an absolute name
                // set here replaces the application folder.
                return Path.Combine(Routines.GetApplicationPath(),EnvironmentVariables.UserSettingFileName);
            }
            set
            {
                EnvironmentVariables.UserSettingFileName = value;                    
            }
        }

        /// <summary>
        /// Builds the query from the three names, e.g. Editor, "CommonSettings\LogSettings" and
        /// "Debug" give configuration/Editor/commonsettings/logsettings/debug. Returns defaultValue
        /// for an invalid name, a missing file or node, or any exception such as malformed XML.
        /// </summary>
        public static string GetValue(ProductComponents root,string section, string key, string defaultValue)
        {
            if (!IsValid(section, true)) return defaultValue;
            if (!IsValid(key, false)) return defaultValue;

            // The setters store lowercased names, so lowercasing here makes lookups ignore the
            // caller's casing; the component name is not lowercased.
            section = section.ToLower();
            key = key.ToLower();

            try
            {
                if (File.Exists(UserConfigurationFilePath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(UserConfigurationFilePath);
                    XmlNode data = doc.SelectSingleNode("configuration/" + root.ToString() + "/" + section.Replace(SectionSeperator, '/') + "/" + key);//bug job 531 fix just changed it to single node
                    // An existing but empty element returns an empty string, not defaultValue.
                    if (data != null)
                        return data.InnerText;

                    return defaultValue;
                }
                else
                    return defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns the text of each item child in document order, newest first for lists kept by
        /// AddEntryInFixedList. A section with no items, even one that does not exist, gives an
        /// empty array; an invalid section, a missing file or any exception gives null.
        /// </summary>
        public static string[] GetValue(ProductComponents root, string section)
        {
            if (!IsValid(section, true)) return null;
            section = section.ToLower();

            try
            {
                if (File.Exists(UserConfigurationFilePath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(UserConfigurationFilePath);
                    XmlNodeList data = doc.SelectNodes("configuration/" + root.ToString() + "/" + section.Replace(SectionSeperator, '/') + "/item");

                    if (data != null)
                    {
                        List<string> values = new List<string>();
                        foreach (XmlNode n in data)
                            values.Add(n.InnerText);

                        return values.ToArray();
                    }                    
                }
                else
                    return null;
                return null;
            }
            catch
            {
                return null;
            }
        }
       
        /// <summary>
        /// Returns "" on success, a Constants message for a bad name, or the exception message when
        /// loading, building or saving fails.
        /// </summary>
        public static string SetValue(ProductComponents root, string section, string key, string value)
        {
            if (!IsValid(section, true)) return Constants.MSG_INVALID_SECTION;
            if (!IsValid(key, false)) return Constants.MSG_INVALID_KEY;

            section = section.ToLower();
            key = key.ToLower();

            // Locking the type serialises the load, change and save cycle among the locking
            // methods in this process, so concurrent writers do not overwrite each other's
            // changes; Request takes no lock.
            lock (typeof(UserConfiguration))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // A missing file starts as an empty configuration root with a declaration
                    // before it; CreateElement needs that root because it appends the first level
                    // under DocumentElement.
                    if (!File.Exists(UserConfigurationFilePath))
                    {
                        XmlDeclaration decl = doc.CreateXmlDeclaration("1.0", "utf-8", string.Empty);

                        XmlElement rootElement = doc.CreateElement("configuration");
                        doc.AppendChild(rootElement);

                        doc.InsertBefore(decl,doc.DocumentElement);
                    }
                    else
                    {
                        doc.Load(UserConfigurationFilePath);
                    }
                    
                    
                    XmlNode entry = CreateElement(doc, root.ToString() + '/' + section.Replace(SectionSeperator, '/') + '/' + key);
                    if (entry != null)
                        entry.InnerText = value;

                    doc.Save(UserConfigurationFilePath);

                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// Replaces a whole section: RemoveAll clears its children and attributes, then one element
        /// per pair is appended in dictionary order. A null dictionary leaves the section empty.
        /// </summary>
        public static string SetValue(ProductComponents root, string section, Dictionary<string,string> keyValuePairCollection)
        {
            if (!IsValid(section, true)) return Constants.MSG_INVALID_SECTION;
            section = section.ToLower();            

            lock (typeof(UserConfiguration))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    if (!File.Exists(UserConfigurationFilePath))
                    {
                        XmlDeclaration decl = doc.CreateXmlDeclaration("1.0", "utf-8", string.Empty);

                        XmlElement rootElement = doc.CreateElement("configuration");
                        doc.AppendChild(rootElement);

                        doc.InsertBefore(decl, doc.DocumentElement);
                    }
                    else
                    {
                        doc.Load(UserConfigurationFilePath);
                    }

                    XmlNode entry = CreateElement(doc, root.ToString() + '/' + section.Replace(SectionSeperator, '/'));

                    if (entry != null)
                    {
                        entry.RemoveAll();
                        if (keyValuePairCollection != null)
                        {
                            foreach (KeyValuePair<string, string> pair in keyValuePairCollection)
                            {
                                // Keys are only lowercased, not checked by IsValid, so an illegal
                                // element name throws here and, since Save is not reached, the
                                // file keeps its previous content. "Port" and "port" become two
                                // port elements and GetValue reads the first.
                                XmlElement item = doc.CreateElement(pair.Key.ToLower());
                                item.InnerText = pair.Value;
                                entry.AppendChild(item);
                            }
                        }
                    }

                    doc.Save(UserConfigurationFilePath);

                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// A missing file returns MSG_CONFIG_FILE_DOES_NOT_EXIST without creating it.
        /// </summary>
        public static string DeleteValue(ProductComponents root, string section, string key)
        {
            if (!IsValid(section, true)) return Constants.MSG_INVALID_SECTION;
            if (!IsValid(key, false)) return Constants.MSG_INVALID_KEY;

            section = section.ToLower();
            key = key.ToLower();

            lock (typeof(UserConfiguration))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();

                    if (!File.Exists(UserConfigurationFilePath))
                    {
                        return Constants.MSG_CONFIG_FILE_DOES_NOT_EXIST;
                    }

                    doc.Load(UserConfigurationFilePath);

                    XmlNode data = CreateElement(doc, root.ToString() + '/' + section.Replace(SectionSeperator, '/') + '/' + key);
                    if (data != null)
                    {
                        XmlNode parent = CreateElement(doc, root.ToString() + '/' + section.Replace(SectionSeperator, '/'));
                        parent.RemoveChild(data);
                    }

                    doc.Save(UserConfigurationFilePath);

                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// Chooses whether Request returns the matched nodes or removes them from the file.
        /// </summary>
        public enum RequestTypes
        {
            Fetch,
            Delete
        }

        /// <summary>
        /// Runs the caller's XPath without validation, lock or exception handling, so load and
        /// query errors reach the caller. The result is a message string for a missing file, the
        /// XmlNodeList for Fetch, or "" after Delete, so callers must test its type.
        /// </summary>
        public static object Request(RequestTypes requestType, string xPathQuery)
        {
            XmlDocument doc = new XmlDocument();
            if (!File.Exists(UserConfigurationFilePath))
            {
                return Constants.MSG_CONFIG_FILE_DOES_NOT_EXIST;
            }
            else
            {
                doc.Load(UserConfigurationFilePath);
                XmlNodeList nodes = doc.SelectNodes(xPathQuery);
                if (requestType.Equals(RequestTypes.Delete))
                {
                    // The matches are copied first: removing a node while the lazily read list is
                    // walked can skip the later ones.
                    foreach (XmlNode node in new List<XmlNode>(nodes.Cast<XmlNode>()))
                        node.ParentNode.RemoveChild(node);

                    doc.Save(UserConfigurationFilePath);
                }
                else if (requestType.Equals(RequestTypes.Fetch))
                {
                    // These nodes belong to a document that is never saved, so changing them does
                    // not change the file.
                    return nodes;
                }

                return "";
            }
        }

        /// <summary>
        /// Removes only the first item whose text equals valueToDelete exactly, case included; the
        /// file is saved even when nothing matched.
        /// </summary>
        public static object DeleteEntryInFixedList(ProductComponents root, string section, string valueToDelete)
        {
            if (!IsValid(section, true)) return Constants.MSG_INVALID_SECTION;
            section = section.ToLower();

            lock (typeof(UserConfiguration))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();

                    if (!File.Exists(UserConfigurationFilePath))
                    {
                        return Constants.MSG_CONFIG_FILE_DOES_NOT_EXIST;
                    }

                    doc.Load(UserConfigurationFilePath);

                    // Quoting keeps an apostrophe in the value, as in "it's", from ending the
                    // literal early.
                    XmlNode data = doc.SelectSingleNode("configuration/" + root.ToString() + '/' + section.Replace(SectionSeperator, '/') +"/item[text()="+ToXPathLiteral(valueToDelete)+"]");
                    if (data != null)
                    {
                        data.ParentNode.RemoveChild(data);
                    }

                    doc.Save(UserConfigurationFilePath);

                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// Quotes a value so that it can be used as a string literal inside an XPath expression.
        /// </summary>
        internal static string ToXPathLiteral(string value)
        {
            if (value == null)
                return "''";

            // XPath 1.0 literals have no escape sequence, so the quote kind the value lacks
            // becomes the delimiter.
            if (!value.Contains("'"))
                return "'" + value + "'";

            if (!value.Contains("\""))
                return "\"" + value + "\"";

            // With both quote kinds present, the value is split at each apostrophe and rejoined,
            // e.g. a'b"c gives concat('a',"'",'b"c').
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// "commonsettings\logsettings" passes as a section but fails as a key; "", "1st", "a-b"
        /// and a name with two backslashes in a row fail for both.
        /// </summary>
        private static bool IsValid(string s, bool checkSeparator)
        {
            if (s == null)
                return false;

            if (s.Equals(string.Empty))
                return false;

            if (s.Trim().Length == 0)
                return false;

            // Names must start with a letter and may contain only letters, digits and, for
            // sections, the backslash between names that each start with a letter, so they are
            // always valid XML element names.
            if (!char.IsLetter(s[0]))
                return false;

            // Rejects an empty name from a trailing or doubled backslash, and a later name
            // starting with a digit, e.g. "a\1b".
            foreach (string name in s.Split(SectionSeperator))
                if (name.Length == 0 || !char.IsLetter(name[0])) return false;

            foreach (char c in s)
            {
                if (!char.IsLetterOrDigit(c))
                {
                    if (checkSeparator)
                    {
                        if (c.Equals(SectionSeperator))
                            continue;
                    }
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Creates a new element in the XmlDocument at the specifid path. 
        /// Path Syntax: Section/Section/Key
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private static XmlNode CreateElement(XmlDocument doc, string path)
        {
            string[] sections = path.Split(new char[] { '/' });
            if (sections != null && sections.Length > 0)
            {
                string currentNode = "configuration/" + sections[0];
                string query = "/configuration/" + sections[0];

                // The first level goes directly under DocumentElement, so the root element must
                // already exist.
                if (doc.SelectSingleNode(currentNode) == null)
                    doc.DocumentElement.AppendChild(doc.CreateElement(sections[0]));

                // For Editor/logs/debug, Editor is ensured first, then logs is appended under
                // /configuration/Editor if absent, then debug under /configuration/Editor/logs;
                // query trails currentNode by one step so it names the parent.
                for (int i = 1; i < sections.Length; i++)
                {
                    currentNode = currentNode + '/' + sections[i];
                    // Where a name repeats at one level, SelectSingleNode takes the first element,
                    // so new children go under it.
                    XmlNode node = doc.SelectSingleNode(currentNode);
                    if (node == null)
                    {
                        XmlNode item = doc.CreateElement(sections[i]);
                        XmlNode p = doc.SelectSingleNode(query);
                        p.AppendChild(item);
                    }

                    query = query + '/' + sections[i];
                }

                if(!path.StartsWith("configuration"))
                path = "configuration/" + path;
                return doc.SelectSingleNode(path);
            }

            return null;
             
        }

        /// <summary>
        /// Keeps the section as a newest-first list of item elements capped at maxEntries,
        /// comparing text case-insensitively; returns "" when handled and the exception message on
        /// failure.
        /// </summary>
        public static string AddEntryInFixedList(ProductComponents root, string section, int maxEntries, string entry)
        {
            if (!IsValid(section, true)) return Constants.MSG_INVALID_SECTION;
            section = section.ToLower();

            lock (typeof(UserConfiguration))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    if (!File.Exists(UserConfigurationFilePath))
                    {
                        XmlDeclaration decl = doc.CreateXmlDeclaration("1.0", "utf-8", string.Empty);

                        XmlElement rootElement = doc.CreateElement("configuration");
                        doc.AppendChild(rootElement);

                        doc.InsertBefore(decl, doc.DocumentElement);
                    }
                    else
                    {
                        doc.Load(UserConfigurationFilePath);
                    }

                    XmlNode entries = CreateElement(doc, root.ToString() + '/' + section.Replace(SectionSeperator, '/'));
                    if (entries != null)
                    {
                        if (entries.ChildNodes.Count > 0)
                        {                            
                            // If the entry is already first, the method returns without saving.
                            if (entries["item"].InnerText.ToLower().Equals(entry.ToLower())) //the latest one is  repeating
                                return ""; //return.. nothing to do

                            foreach (XmlNode node in entries.ChildNodes)
                            {
                                // An entry found lower down is moved to the front, e.g. [c,b,a]
                                // plus "A" gives [a,c,b] with the stored casing kept; returning
                                // right after the move ends the loop over the changed list.
                                if (node.InnerText.ToLower().Equals(entry.ToLower()))
                                {
                                    XmlNode currentNode = node;
                                    entries.RemoveChild(node);
                                    entries.PrependChild(currentNode);

                                    doc.Save(UserConfigurationFilePath);
                                    return ""; //return.. nothing to do
                                }
                            }
                            // Trims only when the count equals maxEntries: with 3 and [c,b,a],
                            // adding d removes the third child a and prepends d, giving [d,c,b].
                            if (entries.ChildNodes.Count.Equals(maxEntries))
                            {
                                int counter = 0;
                                foreach (XmlNode node in entries.ChildNodes)
                                {
                                    counter++;
                                    if (counter.Equals(maxEntries))
                                    {
                                        entries.RemoveChild(node);
                                    }
                                }

                                XmlNode item = doc.CreateElement("item");
                                item.InnerText = entry;
                                entries.PrependChild(item);
                            }
                            else
                            {
                                XmlNode item = doc.CreateElement("item");
                                item.InnerText = entry;
                                entries.PrependChild(item);
                            }
                        }
                        else
                        {
                            // For an empty section, appending the first item is the same as
                            // prepending it.
                            XmlNode item = doc.CreateElement("item");
                            item.InnerText = entry;
                            entries.AppendChild(item);
                        }
                    }

                    doc.Save(UserConfigurationFilePath);

                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }        
    }
}
