/*
 * Reads and writes string settings in an XML file under the application path, each addressed as
 * Root/<component>/<section path>/<key>. GetValue and SetValue both check names with IsValid and
 * lower-case the section and key before building that path, so the case callers pass for those two
 * parts makes no difference. SetValue loads the file or starts a new document with a Root element,
 * lets AddXMLNode build any missing elements along the path, sets the text and saves the whole
 * file. Neither method throws: GetValue falls back to the default, and SetValue returns an error
 * message or an empty string on success.
 */
using System.IO;
using System.Xml;
using System;

namespace Automation.Common.Configuration
{
    public static class ProductConfiguration
    {
        private const char PathSeparator = '\\';

        /// <summary>
        /// Get or Set the AA configuration full path file name
        /// </summary>
        public static String AAConfigurationFilePath
        {
            // The setter stores its value as EnvironmentVariables.SettingFileName, which the
            // getter combines with the application path on every read; Path.Combine returns an
            // absolute name unchanged.
            get { return Path.Combine(Routines.GetApplicationPath(), EnvironmentVariables.SettingFileName); }
            set { EnvironmentVariables.SettingFileName = value; }
        }

        public static String GetValue(ProductComponents root, String section, String key, String defaultValue)
        {
            // A section may contain backslashes (true) but a key may not (false); a failed check
            // returns one of these strings in place of a value.
            if (!IsValid(section, true))
                return "Invalid section";
            if (!IsValid(key, false))
                return "Invalid key";
            section = section.ToLower();
            key = key.ToLower();
            try
            {
                if (File.Exists(AAConfigurationFilePath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(AAConfigurationFilePath);
                    // Example: component C, section "UI\\Grid" and key "Width" give
                    // "Root/C/ui/grid/width"; the component name keeps the case its ToString
                    // gives.
                    XmlNode node = doc.SelectSingleNode("Root/" + root.ToString() + "/" + section.Replace('\\', '/') + "/" + key);
                    if (node != null)
                        return node.InnerText;
                    else
                        return defaultValue;

                }
            }
            catch { }
            // Reached when the file is missing or when loading or querying throws, because the
            // empty catch swallows every exception.
            return defaultValue;

        }

        public static String SetValue(ProductComponents root, String section, String key, String value)
        {
            if (!IsValid(section, true))
                return "Invalid section";
            if (!IsValid(key, false))
                return "Invalid key";
            section = section.ToLower();
            key = key.ToLower();

            // Locking on the type object keeps SetValue calls in this process from loading,
            // changing and saving the file at the same time; GetValue does not take this lock.
            lock (typeof(ProductConfiguration))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    // A missing file is replaced by a document holding only a declaration and an
                    // empty Root element, and the Save below creates the file.
                    if (!File.Exists(AAConfigurationFilePath))
                    {
                        XmlDeclaration xmldecl;
                        xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", string.Empty);
                        XmlElement rootElement = doc.CreateElement("Root");
                        doc.AppendChild(rootElement);
                        doc.InsertBefore(xmldecl, doc.DocumentElement);
                    }
                    else
                    {
                        doc.Load(AAConfigurationFilePath);
                    }
                    // Same path shape as in GetValue but without the "Root/" prefix, which
                    // AddXMLNode adds itself.
                    XmlNode node = AddXMLNode(doc, root + "/" + section.Replace('\\', '/') + "/" + key);
                    if (node != null)
                        node.InnerText = value;

                    doc.Save(AAConfigurationFilePath);
                    return "";
                }
                catch (Exception e)
                {
                    // Any failure, such as unparsable XML or a failed save, comes back as the
                    // exception message; an empty string means the value was saved.
                    return e.Message;
                }
            }
        }

        /// <summary>
        /// Accepts names that start with a letter and hold only letters, digits and underscores
        /// (all valid in XML names). A section may
        /// also contain backslashes, for example "ui\\grid". A null, empty or blank name is
        /// rejected.
        /// </summary>
        private static bool IsValid(string name, bool allowSpecialChars)
        {
            if (name == null)
                return false;

            if (name.Equals(String.Empty))
                return false;

            if (name.Trim().Length == 0)
                return false;

            if (!(Char.IsLetter(name[0])))
                return false;

            // Each backslash-separated name of a section also starts with a letter.
            foreach (string part in name.Split(PathSeparator))
                if (part.Length == 0 || !Char.IsLetter(part[0])) return false;

            // For a key any backslash fails here; for a section backslashes pass, and every other
            // character must be a letter, digit or underscore, so "a-b" is rejected.
            foreach (char c in name)
            {
                if (!Char.IsLetterOrDigit(c) && c != '_')
                {
                    if (allowSpecialChars && c.Equals(PathSeparator))
                        continue;
                    return false;
                }
            }
            return true;
        }

        private static XmlNode AddXMLNode(XmlDocument doc, String key)
        {
            // Break the key into components
            string[] components = key.Split(new char[] { '/' });
            if (components != null && components.Length > 0)
            {
                string xpath = "Root/" + components[0];
                string parentPath = "/Root/" + components[0];

                XmlNode rootNode = doc.SelectSingleNode(xpath);
                // The first component is appended to the document element, which for a new file is
                // the Root built in SetValue.
                if (rootNode == null)
                    doc.DocumentElement.AppendChild(doc.CreateElement(components[0]));

                // Create any non-existence node down the line
                for (int index = 1; index < components.Length; index++)
                {
                    // Example: for "C/ui/grid/width" the loop checks Root/C/ui, then
                    // Root/C/ui/grid, then Root/C/ui/grid/width, creating each one that is
                    // missing.
                    xpath = xpath + '/' + components[index];

                    XmlNode currNode = doc.SelectSingleNode(xpath);
                    // SelectSingleNode returns the first match, so when siblings share a name the
                    // first one is reused rather than a new one created.
                    if (currNode == null)
                    {
                        // Create new node
                        XmlNode newNode = doc.CreateElement(components[index]);

                        // Append the new node to the parent node previously created
                        XmlNode parentNode = doc.SelectSingleNode(parentPath);
                        // parentPath is the absolute path of the element one level above xpath, so
                        // the new element goes under the one just found or created.
                        parentNode.AppendChild(newNode);
                    }

                    parentPath += '/' + components[index];
                }

                // SetValue passes the key without the Root prefix, so it is added here to match
                // the paths searched during creation.
                if (!key.StartsWith("Root"))
                    key = "Root/" + key;

                return doc.SelectSingleNode(key);
            }

            return null;
        }
    }
}
