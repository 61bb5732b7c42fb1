/*
 * Loads the localized texts for one locale through the supplied reader and answers lookups for
 * blocks, modes, categories, parameters, overlays, enum values and free-form strings. The
 * constructor reads three files under Localization/<locale>. It walks blocks.xml and
 * OverlayStrings.xml recursively into entityTexts under prefixed keys such as "mode:" + block +
 * "/" + mode, and it parses the properties file into localizedStrings. Enum-value sub-files under
 * images/ are read on the first lookup for each file and then cached in subDisplayNames. A missing
 * key yields placeholder text rather than an exception.
 */
using LEGO.WelraLor.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace BlockDefs {
    
    /// <summary>
    /// Knows how to read localized strings.<br/>
    /// The following strings must be provided:<br/>
    /// - Block name<br/>
    /// - Block mode name<br/>
    /// - Block mode description<br/>
    /// - Parameter description<br/>
    /// - Localized string<br/>
    /// </summary>
    public class LocalizationHelper : ILocalizationHelper{
        
        /// <summary>
        /// Maps a path relative to the assets location, such as
        /// Localization/&lt;locale&gt;/blocks.xml, to the full file content as one string; every
        /// file parsed here is read through it.
        /// </summary>
        public delegate string StreamingAssetsReader(string fileName);
        /// <summary>
        /// Kept after construction because ReadSubFile reads the enum-value sub-files on demand,
        /// long after the constructor returns.
        /// </summary>
        private readonly StreamingAssetsReader streamingAssetsReader;

        /// Verbose logger.
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Localization/&lt;locale&gt;; it prefixes every file path, and LocalizedString checks its
        /// ending to choose the log level for a missing key.
        /// </summary>
        private readonly string dirName;

        /// Localized names & description by linereference: "block:" + ID + {"/" + modeID}
        private readonly Dictionary<string, EntityTexts> entityTexts;
        
        /// localized names by sub file -> key
        private readonly Dictionary<string, Dictionary<string, DisplayName>> subDisplayNames;

        /// Localized strings contained in LocalizedStrings.properties.txt
        private readonly Dictionary<string, string> localizedStrings;

        /// <summary>
        /// Constructs a LocalizationHelper
        /// </summary>
        /// <param name="locale">The locale is just used to determine the localization directory.</param>
        public LocalizationHelper(string locale, StreamingAssetsReader streamingAssetsReader) {
            // For locale "en-GB" this gives Localization/en-GB, so the first file read is
            // Localization/en-GB/blocks.xml.
            this.dirName = "Localization/" + locale;
            
            this.streamingAssetsReader = streamingAssetsReader;
            
            // All three dictionaries must exist before the Do* calls below, because those calls
            // fill them.
            entityTexts = new Dictionary<string, EntityTexts> ();
            subDisplayNames = new Dictionary<string, Dictionary<string, DisplayName>> ();
            localizedStrings = new Dictionary<string, string>();

            // Parsing is eager, so malformed XML or a wrong root element makes construction throw.
            // Block and overlay entries share entityTexts but never collide, because their keys
            // use different prefixes.
            DoBlocksXml(streamingAssetsReader(dirName + "/blocks.xml"));
            DoOverlayStringsXml(streamingAssetsReader(dirName + "/OverlayStrings.xml"));
            DoLocalizedStrings(streamingAssetsReader(dirName + "/LocalizedStrings.properties.txt"));
        }

        private void DoBlocksXml (string xmlString) {
            XmlDocument doc = new XmlDocument();
            // With a null resolver, XmlDocument does not resolve the external DTDs or entities
            // that the document references.
            doc.XmlResolver = null;
            doc.LoadXml(xmlString);
            var docElement = doc.DocumentElement;
            if (docElement.Name != "EditorStrings") {
                throw new Exception("Not a localization file: root element='" + docElement.Name + "'");
            }
            DoEditorStrings(docElement);
        }

        private void DoOverlayStringsXml (string xmlString) {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xmlString);
            var docElement = doc.DocumentElement;
            if (docElement.Name != "HelpOverlayStrings") {
                throw new Exception("Not a localization file: root element='" + docElement.Name + "'");
            }
            DoHelpOverlayStrings(docElement);
        }

        private void DoEditorStrings(XmlNode node) {
            XmlNodeList childNodes = node.ChildNodes;
            if (childNodes != null) {
                foreach (var childNode in childNodes) { 
                    if (!(childNode is XmlElement)) {
                        continue;
                    }
                    XmlElement element = childNode as XmlElement;
                    // Only PolyGroups elements whose ModuleName attribute equals the fixed module
                    // name are read; any other PolyGroups element is ignored along with its
                    // contents.
                    if (element.Name == "PolyGroups" && element.Attributes["ModuleName"].Value == "LEGO") {
                        DoPolyGroups(element);
                    }
                }
            }
        }

        private void DoPolyGroups(XmlNode node) {
            XmlNodeList childNodes = node.ChildNodes;
            if (childNodes != null) {
                foreach (var childNode in childNodes) { 
                    if (!(childNode is XmlElement)) {
                        continue;
                    }
                    XmlElement element = childNode as XmlElement;
                    if (element.Name == "PolyGroup") {
                        DoPolyGroup(element);
                    }
                }
            }
        }

        private void DoPolyGroup(XmlElement node) {
            // The PolyGroup's Name becomes the block ID for its own entry and for every Parameter,
            // Block and Category nested under it.
            string polyGroupID = node.Attributes["Name"].Value;
            
            // Block entries keep only the display name, since false drops the description. For
            // PolyGroup "Move", this stores key "block:Move".
            entityTexts["block:" + polyGroupID] = CreateEntityTextsFor(node, false);
            
           XmlNodeList childNodes = node.ChildNodes;
           if (childNodes != null) {
              foreach (var childNode in childNodes) { 
                if (!(childNode is XmlElement)) {
                    continue;
                }
                XmlElement element = childNode as XmlElement;
                // Child elements with any other name are ignored.
                switch (element.Name) {
                  case "Parameter":
                    DoParameter(element, polyGroupID);
                    break;
                  case "Block":
                    DoBlock(element, polyGroupID);
                    break;
                  case "Category":
                    DoCategory(element, polyGroupID);
                    break;
                }
            }
         }
      }

        
        private void DoCategory (XmlElement node, string blockID) {
            string categoryId = node.Attributes["Name"].Value;
            
            // Categories are keyed flat by their own Name. So category "B" inside category "A" of
            // block "Move" becomes "cat:Move/B", and two categories with the same Name in one
            // block overwrite each other, with the last one read winning.
            entityTexts["cat:" + blockID + "/" + categoryId] = CreateEntityTextsFor(node, false);

            XmlNodeList childNodes = node.ChildNodes;
            if (childNodes != null) {
                foreach (var childNode in childNodes) { 
                    if (!(childNode is XmlElement)) {
                        continue;
                    }
                    XmlElement element = childNode as XmlElement;
                    switch (element.Name) {
                        case "Block":
                            // Blocks inside a category are still keyed by the PolyGroup ID, not by
                            // the category, so BlockModeDisplayName finds them without knowing the
                            // category path.
                            DoBlock(element, blockID);
                            break;
                        case "Category":
                            DoCategory(element, blockID);
                            break;
                    }
                }
            }
        }

        private void DoBlock (XmlElement node, string blockID) {
            // Keyed by the Mode attribute. Block "Move" with Mode "Steer" gives "mode:Move/Steer",
            // which holds both a display name and a description.
            string modeID = node.Attributes["Mode"].Value;
            entityTexts["mode:" + blockID + "/" + modeID] = CreateEntityTextsFor(node, true);
        }

        private void DoParameter (XmlElement node, string blockID) {
            string parameterID = node.Attributes["Name"].Value;
            // Parameter "Speed" of block "Move" is stored as "param:Move/Speed", with its name and
            // description.
            entityTexts["param:" + blockID + "/" + parameterID] = CreateEntityTextsFor(node, true);
        }
        
        private void DoHelpOverlayStrings(XmlNode node) {
            XmlNodeList childNodes = node.ChildNodes;
            if (childNodes != null) {
                foreach (var childNode in childNodes) { 
                    if (!(childNode is XmlElement)) {
                        continue;
                    }
                    XmlElement element = childNode as XmlElement;
                    if (element.Name == "OverlayHelpElement") {
                        DoHelpOverlayElement(element);
                    }
                }
            }
        }
        
        private void DoHelpOverlayElement(XmlElement node) {
            string helpOverlayElementId = node.Attributes["Name"].Value;
            // Overlay entries have no block part, so element "Start" is stored as "overlay:Start".
            entityTexts["overlay:" + helpOverlayElementId] = CreateEntityTextsFor(node, true);
        }

        /// <summary>
        /// Returns the DisplayName attribute, or null when it is absent. When inclDescription is
        /// true, it also returns the value of the first child node of the first Description child
        /// element; otherwise the description is null.
        /// </summary>
        private EntityTexts CreateEntityTextsFor (XmlElement node, bool inclDescription) {
            XmlAttribute displayNameAttribute = node.Attributes["DisplayName"];
            string displayName = displayNameAttribute == null ? null : displayNameAttribute.Value;
            XmlElement descriptionElement = node["Description"];
            string description = inclDescription && descriptionElement != null ? descriptionElement.FirstChild.Value : null;
            return new EntityTexts(displayName, description);
        }

        public string BlockDisplayName(string id) {
            // A missing block gives the name "<<block:ID>>".
            return Lookup("block:" + id).displayName;
        }

        public string BlockModeSubMenuDisplayName(string blockID, string submenuID) {
            return Lookup("cat:" + blockID + "/" + submenuID).displayName;
        }

        public string BlockModeDisplayName(string blockID, string modeID) {
            return Lookup("mode:" + blockID + "/" + modeID).displayName;
        }

        public string BlockModeDescription(string blockID, string modeID) {
            // Reads the same entry as BlockModeDisplayName; a missing mode gives "???" as the
            // description.
            return Lookup("mode:" + blockID + "/" + modeID).description;
        }

        public string ParameterDisplayName(string blockID, string parameterID) {
            return Lookup("param:" + blockID + "/" + parameterID).displayName;
        }

        public string ParameterDescription(string blockID, string parameterID) {
            return Lookup("param:" + blockID + "/" + parameterID).description;
        }

        public string EnumValueDescription(string enumLocalizationFileName, string enumValueID) {
            // A null value ID returns null without loading the sub-file.
            if (enumValueID == null) {
                return null;
            } else {
                // The file name selects which images/<name>.xml is loaded and cached, and the
                // value ID is the Entry Name looked up within that file.
                return SubLookup(enumLocalizationFileName, enumValueID).displayName;
            }
        }

        public string HardwareDisplayName(string id) {
            // Shares the "block:" key space with BlockDisplayName, so hardware IDs resolve through
            // the same PolyGroup entries.
            return Lookup("block:" + id).displayName;
        }

        public string OverlayStringDescription(string id) {
            return Lookup("overlay:" + id).description;
        }

        /// <summary>
        /// Parses key=value lines and skips lines without '=', such as blank lines. Only the first
        /// '=' splits the line, so "a = b = c" gives key "a" and value "b = c", both trimmed.
        /// </summary>
        private void DoLocalizedStrings(string properties) {
            using (StringReader textReader = new StringReader (properties)) {
                string textLine;
                while ((textLine = textReader.ReadLine()) != null) {
                    int separatorIndex = textLine.IndexOf('=');
                    if (separatorIndex == -1)
                        continue;

                    string key = textLine.Substring(0, separatorIndex).Trim();
                    string value = textLine.Substring(separatorIndex + 1).Trim();
                    
                    // The first occurrence wins, and a duplicate never replaces the stored value.
                    // A duplicate with the same value is logged at Debug, while one with a
                    // different value is logged at Warn with both values.
                    if (localizedStrings.ContainsKey(key)) {

                        // We have a conflicting key, but they may have different values, or may have the same value
                        bool conflictingKeysHaveTheSameValue = value.Equals(localizedStrings[key]);
                        
                        string logMessage = "Encountered duplicate key " + key + "=" + value + " in LocalizedString.properties.txt. " +
                            (conflictingKeysHaveTheSameValue ? "The conflicting keys have the same value." : "The conflicting keys differ in value. Existing entry is " + key + "=" + localizedStrings[key]);
                        
                        if (conflictingKeysHaveTheSameValue) {
                            logger.Debug(logMessage); 
                        } else {
                            logger.Warn(logMessage); 
                        }
                        
                    } else {
                        localizedStrings.Add(key, value);
                    }

                }
            }

            logger.Debug("Parsed " + localizedStrings.Count + " localized strings");
        }


        /// <summary>
        /// Replaces {0}, {1} and so on with the arguments in order, so "Saved {0} of {1}" with
        /// ("3", "5") gives "Saved 3 of 5". Placeholders without a matching argument stay as
        /// written.
        /// </summary>
        public string LocalizedString(string key, params string[] placeholderValues) {
            if (localizedStrings.ContainsKey(key)) {
                string result = localizedStrings[key];
                // the replace will go wrong when placeholder values occur in the original string... 
                // I assume this is not a use case.
                for(int i = 0; i < placeholderValues.Length; i++) {
                    result = result.Replace("{" + i + "}", placeholderValues[i]);
                }
                return result;
            } else {
                string missingEntryMessage = "No localized string exists for key " + key;
                // A missing key is logged as an error only when the directory ends with en-GB, and
                // at debug level for other locales; either way the caller gets "<<key>>".
                if(dirName.EndsWith("en-GB", StringComparison.Ordinal)) {
                    logger.Error(missingEntryMessage);
                } else {
                    logger.Debug(missingEntryMessage);
                }
                    
                return "<<" + key + ">>";
            }
        }

        ///<summary>
        /// Returns the relevant LocalizedString depending on whether amount is greater than 1
        ///</summary>
        /// <param name="keyPrefix">ResourceName to search for without 'singular' or 'plural' appended to it</param>
        /// <param name="amount">the count that must be greater than 1 for a return value from the 'plural' LocalizedString</param>
        public string LocalizedStringPluralized(string keyPrefix, int amount, params string[] placeholderValues) {
            // An amount of 2 reads keyPrefix + "Plural"; amounts of 1, 0 or below all read
            // keyPrefix + "Singular".
            string key = keyPrefix + (amount > 1 ? "Plural" : "Singular");
            return LocalizedString (key, placeholderValues);
        }

        /// <summary>
        /// stricter definition lookup (block-by-id verbosity)
        /// </summary>
        private EntityTexts Lookup(string key) {
            // A miss gives the name "<<key>>" and the description "???", so a lookup miss never
            // returns null. Entries that exist can still hold null fields.
            if (entityTexts.ContainsKey(key)) {
                return entityTexts[key];
            } else {
                return new EntityTexts("<<" + key + ">>", "???");
            }
        }

        /// <summary>
        /// reads a sub-file (by file-id) & looks up the key (by value in definition)
        /// for unmatched lookups, return the marked lookup keys.
        /// </summary>
        private DisplayName SubLookup(string mainKey, string subKey) {
            // The first request for a sub-file caches an empty dictionary and then fills it, and
            // later requests reuse it without rereading. Because the dictionary is added before
            // the read, a failed read leaves it cached and empty, so later lookups return markers
            // instead of retrying.
            Dictionary<string, DisplayName> destDict;
            if (!subDisplayNames.TryGetValue(mainKey, out destDict)) {
                subDisplayNames.Add(mainKey, destDict = new Dictionary<string, DisplayName>());
                ReadSubFile(mainKey, destDict);
            }
            if (destDict.ContainsKey(subKey)) {
                return destDict[subKey];
            }
            return new DisplayName("<<" + mainKey + "/" + subKey + ">>");
        }
            
        private void ReadSubFile (string fileName, Dictionary<string, DisplayName> destDict) {

            // Sub-file Colors is read from Localization/<locale>/images/Colors.xml.
            string file = dirName + "/images/" + fileName + ".xml";
            DoDefinitionXml(streamingAssetsReader(file), destDict);

        }

        private void DoDefinitionXml (string xmlString, Dictionary<string, DisplayName> destDict) {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xmlString);
            var docElement = doc.DocumentElement;
            // Sub-files must have the root element Definition; any other root throws while the
            // lookup is running.
            if (docElement.Name != "Definition") {
                throw new Exception("Not a localization file: root element='" + docElement.Name + "'");
            }
            DoDefinition(docElement, destDict);
        }

        private void DoDefinition (XmlNode node, Dictionary<string, DisplayName> destDict) {
            XmlNodeList childNodes = node.ChildNodes;
            if (childNodes != null) {
                foreach (var childNode in childNodes) { 
                    if (!(childNode is XmlElement)) {
                        continue;
                    }
                    XmlElement element = childNode as XmlElement;
                    if (element.Name == "Entry") {
                        DoEntry (element, destDict);
                    }
                }
            }
        }

        private void DoEntry (XmlElement node, Dictionary<string, DisplayName> destDict) {
            XmlAttribute nameAttribute = node.Attributes["Name"];
            // Entries without a Name attribute are skipped silently.
            if (nameAttribute == null) {
                return;
            }
            string key = nameAttribute.Value;
            // Dictionary.Add throws ArgumentException if the same Name appears twice in one
            // sub-file.
            destDict.Add(key, CreateDisplayNameFor(node));
        }

        private DisplayName CreateDisplayNameFor (XmlElement node) {
            XmlAttribute displayNameAttribute = node.Attributes["DisplayName"];
            // A missing DisplayName attribute stores null, and EnumValueDescription returns that
            // null as it is rather than a marker.
            string displayName = displayNameAttribute == null ? null : displayNameAttribute.Value;
            return new DisplayName(displayName);
        }

        /// <summary>
        /// Contains the name and description of a localized entity<br/>
        /// Not exposed to public.
        /// </summary>
        private class EntityTexts {
            public readonly string displayName;
            public readonly string description;

            public EntityTexts(string displayName, string description) {
                this.displayName = displayName;
                this.description = description;
            }
        }
    
        /// <summary>
        /// Contains the name of a localized entity<br/>
        /// Not exposed to public.
        /// </summary>
        private class DisplayName {
            public readonly string displayName;

            public DisplayName(string displayName) {
                this.displayName = displayName;
            }
        }
    }
}
