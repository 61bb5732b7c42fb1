/*
 * Defines the object shape that XmlSerializer fills from a configuration document: a root
 * configuration element with name, contentlanguage and version attributes, and child elements for
 * experience, minimum version, the kill switch and tracking flags, dialogue texts, privacy links,
 * asset strings and support endpoints. Each class holds plain get/set properties whose names match
 * the element names, and nested elements map onto the nested classes, so renaming a property
 * changes the XML it reads. The one piece of logic, MinimumIntVersion, parses the minimumversion
 * text on demand; when it can't, it logs and returns int.MinValue.
 */
using System;
using System.Xml.Serialization;
using LEGO.WelraLor.Logger;
using UnityEngine;
using System.Xml.Schema;
using System.Reflection;

/// <summary>
/// Serialized as the root element named after the class, configuration, in no namespace; IsNullable
/// = false means the root can't be written as an xsi:nil element.
/// </summary>
[XmlTypeAttribute (AnonymousType = true)]
[XmlRootAttribute (Namespace = "", IsNullable = false)]
public class configuration {
    private string experienceField;
    /// <summary>
    /// Kept as text so any value loads; it becomes a number only when MinimumIntVersion parses it.
    /// </summary>
    private string minimumversionField;
    /// <summary>
    /// killswitch and tracking are bytes, so their element text must be a whole number from 0 to
    /// 255, or deserializing the whole document fails.
    /// </summary>
    private byte killswitchField;
    private byte trackingField;
    /// <summary>
    /// The three nested sections stay null when their elements are missing, since the constructor
    /// initializes nothing; code reading through them has to check for null.
    /// </summary>
    private configurationCommonconfigurations commonconfigurationsField;
    private configurationAssets assetsField;
    private configurationEndpoints endpointsField;
    private string nameField;
    private string contentlanguageField;
    private byte versionField;
    /// <summary>
    /// One logger shared by all instances, named after the declaring type that MethodBase reports
    /// for this initializer, which is configuration.
    /// </summary>
    private static readonly LEGO.WelraLor.Logger.ILog logger = LEGO.WelraLor.Logger.LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);

    /// <summary>
    /// XmlSerializer needs a public parameterless constructor to create the object before it sets
    /// the properties.
    /// </summary>
    public configuration () { }

    public string experience {
        get {
            return this.experienceField;
        }
        set {
            this.experienceField = value;
        }
    }

    public string minimumversion {
        get {
            return this.minimumversionField;
        }
        set {
            this.minimumversionField = value;
        }
    }

    public byte killswitch {
        get {
            return this.killswitchField;
        }
        set {
            this.killswitchField = value;
        }
    }

    public byte tracking {
        get {
            return this.trackingField;
        }
        set {
            this.trackingField = value;
        }
    }

    public configurationCommonconfigurations commonconfigurations {
        get {
            return this.commonconfigurationsField;
        }
        set {
            this.commonconfigurationsField = value;
        }
    }

    public configurationAssets assets {
        get {
            return this.assetsField;
        }
        set {
            this.assetsField = value;
        }
    }

    public configurationEndpoints endpoints {
        get {
            return this.endpointsField;
        }
        set {
            this.endpointsField = value;
        }
    }

    /// <summary>
    /// name, contentlanguage and version are read from attributes of the root element, unlike the
    /// other properties, which are child elements.
    /// </summary>
    [XmlAttributeAttribute ()]
    public string name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }

    [XmlAttributeAttribute ()]
    public string contentlanguage {
        get {
            return this.contentlanguageField;
        }
        set {
            this.contentlanguageField = value;
        }
    }

    /// <summary>
    /// As a byte attribute, version also has to be 0 to 255 for the document to load.
    /// </summary>
    [XmlAttributeAttribute ()]
    public byte version {
        get {
            return this.versionField;
        }
        set {
            this.versionField = value;
        }
    }

    /// <summary>
    /// Parses minimumversion on every read, with no caching. Example: "42" gives 42. A missing
    /// element (null) raises ArgumentNullException, "4.2" or "abc" raises FormatException and
    /// "3000000000" raises OverflowException; each is logged and turned into int.MinValue.
    /// </summary>
    public int MinimumIntVersion {
        get {
            int result;
            try {
                // Int32.Parse accepts surrounding whitespace and a leading sign under the current
                // culture, so " -3 " parses to -3.
                result = Int32.Parse (this.minimumversion);
            } catch (ArgumentNullException e1) {
                result = HandleError (e1);
            } catch (FormatException e2) {
                result = HandleError (e2);
            } catch (OverflowException e3) {
                result = HandleError (e3);
            }
            return result;
        }
    }

    /// <summary>
    /// Logs the raw text with the exception and returns int.MinValue, a value below any version
    /// that parses, so a caller comparing a version against it finds that version high enough.
    /// </summary>
    private int HandleError (Exception e) {
        logger.Error ("Unable to parse minimumversion " + this.minimumversion + " as int", e);
        return int.MinValue;
    }
}

/// <summary>
/// Groups the app dialogue texts and the privacy policy links; AnonymousType marks its schema type
/// as anonymous, nested inside the parent element rather than named on its own.
/// </summary>
[XmlTypeAttribute (AnonymousType = true)]
public class configurationCommonconfigurations {

    private configurationCommonconfigurationsAppdialogue appdialogueField;

    private configurationCommonconfigurationsPrivacypolicy privacypolicyField;

    public configurationCommonconfigurations () { }

    public configurationCommonconfigurationsAppdialogue appdialogue {
        get {
            return this.appdialogueField;
        }
        set {
            this.appdialogueField = value;
        }
    }

    public configurationCommonconfigurationsPrivacypolicy privacypolicy {
        get {
            return this.privacypolicyField;
        }
        set {
            this.privacypolicyField = value;
        }
    }
}

[XmlTypeAttribute (AnonymousType = true)]
public class configurationCommonconfigurationsAppdialogue {

    private configurationCommonconfigurationsAppdialogueCustomvalues customvaluesField;

    public configurationCommonconfigurationsAppdialogue () { }

    public configurationCommonconfigurationsAppdialogueCustomvalues customvalues {
        get {
            return this.customvaluesField;
        }
        set {
            this.customvaluesField = value;
        }
    }
}

/// <summary>
/// Plain text values read from the child elements of customvalues; an absent element leaves its
/// property null.
/// </summary>
[XmlTypeAttribute (AnonymousType = true)]
public class configurationCommonconfigurationsAppdialogueCustomvalues {

    private string killswitchtextField;

    private string minimumversiontextField;

    private string okField;

    private string warningField;

    public configurationCommonconfigurationsAppdialogueCustomvalues () { }

    public string killswitchtext {
        get {
            return this.killswitchtextField;
        }
        set {
            this.killswitchtextField = value;
        }
    }

    public string minimumversiontext {
        get {
            return this.minimumversiontextField;
        }
        set {
            this.minimumversiontextField = value;
        }
    }

    public string ok {
        get {
            return this.okField;
        }
        set {
            this.okField = value;
        }
    }

    public string warning {
        get {
            return this.warningField;
        }
        set {
            this.warningField = value;
        }
    }
}

[XmlTypeAttribute (AnonymousType = true)]
public class configurationCommonconfigurationsPrivacypolicy {

    private configurationCommonconfigurationsPrivacypolicyEndpoints endpointsField;

    public configurationCommonconfigurationsPrivacypolicy () { }

    public configurationCommonconfigurationsPrivacypolicyEndpoints endpoints {
        get {
            return this.endpointsField;
        }
        set {
            this.endpointsField = value;
        }
    }
}

/// <summary>
/// Two link strings, taken as the element text without any parsing.
/// </summary>
[XmlTypeAttribute (AnonymousType = true)]
public class configurationCommonconfigurationsPrivacypolicyEndpoints {

    private string cookiepolicyField;

    private string privacypolicyField;

    public configurationCommonconfigurationsPrivacypolicyEndpoints () { }

    public string cookiepolicy {
        get {
            return this.cookiepolicyField;
        }
        set {
            this.cookiepolicyField = value;
        }
    }

    public string privacypolicy {
        get {
            return this.privacypolicyField;
        }
        set {
            this.privacypolicyField = value;
        }
    }
}

/// <summary>
/// One string property per asset element, each matched by its exact property name. An asset missing
/// from the XML stays null, and XmlSerializer ignores an element that has no matching property.
/// </summary>
[XmlTypeAttribute (AnonymousType = true)]
public class configurationAssets {

    private string ev3rstorm01Field;

    private string ev3rstorm02Field;

    private string ev3rstorm03Field;

    private string ev3rstorm04Field;

    private string ev3rstorm05Field;

    private string ev3rstorm06Field;

    private string gripp3r01Field;

    private string gripp3r02Field;

    private string gripp3r03Field;

    private string gripp3r04Field;

    private string r3ptar01Field;

    private string r3ptar02Field;

    private string spik3r01Field;

    private string spik3r02Field;

    private string spik3r03Field;

    private string spik3r04Field;

    private string spik3r05Field;

    private string track3r01Field;

    private string track3r02Field;

    private string track3r03Field;

    private string track3r04Field;

    private string track3r05Field;

    private string userguideField;

    public configurationAssets () { }

    public string ev3rstorm01 {
        get {
            return this.ev3rstorm01Field;
        }
        set {
            this.ev3rstorm01Field = value;
        }
    }

    public string ev3rstorm02 {
        get {
            return this.ev3rstorm02Field;
        }
        set {
            this.ev3rstorm02Field = value;
        }
    }

    public string ev3rstorm03 {
        get {
            return this.ev3rstorm03Field;
        }
        set {
            this.ev3rstorm03Field = value;
        }
    }

    public string ev3rstorm04 {
        get {
            return this.ev3rstorm04Field;
        }
        set {
            this.ev3rstorm04Field = value;
        }
    }

    public string ev3rstorm05 {
        get {
            return this.ev3rstorm05Field;
        }
        set {
            this.ev3rstorm05Field = value;
        }
    }

    public string ev3rstorm06 {
        get {
            return this.ev3rstorm06Field;
        }
        set {
            this.ev3rstorm06Field = value;
        }
    }

    public string gripp3r01 {
        get {
            return this.gripp3r01Field;
        }
        set {
            this.gripp3r01Field = value;
        }
    }

    public string gripp3r02 {
        get {
            return this.gripp3r02Field;
        }
        set {
            this.gripp3r02Field = value;
        }
    }

    public string gripp3r03 {
        get {
            return this.gripp3r03Field;
        }
        set {
            this.gripp3r03Field = value;
        }
    }

    public string gripp3r04 {
        get {
            return this.gripp3r04Field;
        }
        set {
            this.gripp3r04Field = value;
        }
    }

    public string r3ptar01 {
        get {
            return this.r3ptar01Field;
        }
        set {
            this.r3ptar01Field = value;
        }
    }

    public string r3ptar02 {
        get {
            return this.r3ptar02Field;
        }
        set {
            this.r3ptar02Field = value;
        }
    }

    public string spik3r01 {
        get {
            return this.spik3r01Field;
        }
        set {
            this.spik3r01Field = value;
        }
    }

    public string spik3r02 {
        get {
            return this.spik3r02Field;
        }
        set {
            this.spik3r02Field = value;
        }
    }

    public string spik3r03 {
        get {
            return this.spik3r03Field;
        }
        set {
            this.spik3r03Field = value;
        }
    }

    public string spik3r04 {
        get {
            return this.spik3r04Field;
        }
        set {
            this.spik3r04Field = value;
        }
    }

    public string spik3r05 {
        get {
            return this.spik3r05Field;
        }
        set {
            this.spik3r05Field = value;
        }
    }

    public string track3r01 {
        get {
            return this.track3r01Field;
        }
        set {
            this.track3r01Field = value;
        }
    }

    public string track3r02 {
        get {
            return this.track3r02Field;
        }
        set {
            this.track3r02Field = value;
        }
    }

    public string track3r03 {
        get {
            return this.track3r03Field;
        }
        set {
            this.track3r03Field = value;
        }
    }

    public string track3r04 {
        get {
            return this.track3r04Field;
        }
        set {
            this.track3r04Field = value;
        }
    }

    public string track3r05 {
        get {
            return this.track3r05Field;
        }
        set {
            this.track3r05Field = value;
        }
    }

    public string userguide {
        get {
            return this.userguideField;
        }
        set {
            this.userguideField = value;
        }
    }
}

/// <summary>
/// Support and user guide links from the top-level endpoints element, separate from the privacy
/// policy endpoints, which have their own class.
/// </summary>
[XmlTypeAttribute (AnonymousType = true)]
public class configurationEndpoints {

    private string tabletbluetoothsupportField;

    private string customerserviceField;

    private string userguidelinkField;

    public configurationEndpoints () { }

    public string tabletbluetoothsupport {
        get {
            return this.tabletbluetoothsupportField;
        }
        set {
            this.tabletbluetoothsupportField = value;
        }
    }

    public string customerservice {
        get {
            return this.customerserviceField;
        }
        set {
            this.customerserviceField = value;
        }
    }

    public string userguidelink {
        get {
            return this.userguidelinkField;
        }
        set {
            this.userguidelinkField = value;
        }
    }
}
