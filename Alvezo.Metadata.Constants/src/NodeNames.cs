/*
 * Defines a catalog of metadata node descriptors, each pairing the exact string used as a node
 * name with a human-readable display name. NodeDescriptor is an immutable positional record.
 * NodeNames exposes one shared static instance per node, grouped by settings, objects, bounding
 * boxes, labels, history, people, vehicles, scene analytics events and track images. All static
 * fields are created together the first time NodeNames is touched. Field names and node strings
 * often differ in spelling or case, so the string inside the descriptor is the value any
 * comparison sees.
 */
namespace Alvezo.Metadata.Constants;

/// <summary>
/// Positional record, so equality compares both strings by value: two descriptors built separately
/// from the same pair are equal, and a difference in DisplayName alone makes them unequal. String
/// equality is ordinal and case-sensitive, so "imagePos" and "imagepos" differ.
/// </summary>
public record NodeDescriptor(string NodeName, string DisplayName);

/// <summary>
/// Static initializers run in declaration order. The fields are not readonly, so an assignment to
/// one changes what every later reader sees.
/// </summary>
public class NodeNames
{
    // Settings group
    public static NodeDescriptor dataframetype = new("datFrameType", "Datanode frame type");
    /// <summary>
    /// The three frame-type descriptors share the display name "Datanode frame type", so only
    /// NodeName tells them apart. The first one's string is "datFrameType", not its field name.
    /// </summary>
    public static NodeDescriptor frametypemetadata = new("ftmetadata", "Datanode frame type");
    public static NodeDescriptor frametypeimage = new("ftimage", "Datanode frame type");
    public static NodeDescriptor mcguid = new("mcguid", "Media Channel Identifier");
    public static NodeDescriptor mcglobalno = new("mcglobalno", "Global Number");
    public static NodeDescriptor mcglobalidentifier = new("mcglobalIdentifier", "Global Media Channel identifier");
    /// <summary>
    /// An empty DisplayName here and in many entries below means anything showing labels gets an
    /// empty string for these nodes.
    /// </summary>
    public static NodeDescriptor gcoremediasource = new("gcoremediasource", "");

    // Metadata group
    public static NodeDescriptor source = new("source", "");

    // Generic
    public static NodeDescriptor human = new("human", "Human");
    public static NodeDescriptor time = new("time", "Time");
    public static NodeDescriptor video = new("video", "Video");
    public static NodeDescriptor local = new("local", "Camera local time");

    //Object nodes
    public static NodeDescriptor objects = new("objects", "Objects");
    public static NodeDescriptor objectnode = new("object", "Object");
    public static NodeDescriptor objecttracknode = new("objecttrack", "Object Track");
    /// <summary>
    /// The node string is the short "pos", unlike the field name.
    /// </summary>
    public static NodeDescriptor objectpositionnode = new("pos", "Object position");
    /// <summary>
    /// Camel-case "imagePos"; string matching is case-sensitive, so a lowercase form would not
    /// equal this NodeName.
    /// </summary>
    public static NodeDescriptor imagepos = new("imagePos", "Image Position");

    // bounding nodes
    public static NodeDescriptor bounding = new("bounding", "Bounding Box");
    /// <summary>
    /// The four corner coordinates are plain descriptors, with no range or unit attached to them.
    /// </summary>
    public static NodeDescriptor x0 = new("x0", "Coordinate X0");
    public static NodeDescriptor y0 = new("y0", "Coordinate Y0");
    public static NodeDescriptor x1 = new("x1", "Coordinate X1");
    public static NodeDescriptor y1 = new("y1", "Coordinate Y1");

    // object node attributes
    public static NodeDescriptor id = new("id", "Identifier");
    public static NodeDescriptor status = new("status", "Status");
    public static NodeDescriptor pushstate = new("pushstate", "push state");

    // class
    public static NodeDescriptor classnode = new("class", "Class");

    // labels
    public static NodeDescriptor labels = new("labels", "Labels");
    public static NodeDescriptor label = new("label", "Label");
    public static NodeDescriptor likelihood = new("likelihood", "Likelihood");

    // object position nodes
    public static NodeDescriptor direction = new("direction", "Direction");
    public static NodeDescriptor speed = new("speed", "Speed");
    /// <summary>
    /// The node string "m/s" contains a slash, unlike every other name in this class.
    /// </summary>
    public static NodeDescriptor m_s = new("m/s", "Meters per second");
    public static NodeDescriptor center = new("center", "Center of Gravity");

    //history nodes for paths
    public static NodeDescriptor history = new("history", "History");
    public static NodeDescriptor path = new("path", "Object Path");
    public static NodeDescriptor point = new("point", "Point");
    public static NodeDescriptor x = new("x", "X");
    public static NodeDescriptor y = new("y", "Y");
    public static NodeDescriptor z = new("z", "Z");

    // contact nodes
    public static NodeDescriptor contacts = new("contacts", "Contacts");
    public static NodeDescriptor contact = new("contact", "Contact");

    //Human
    public static NodeDescriptor humanbody = new("humanbody", "humanbody");
    public static NodeDescriptor humanface = new("humanface", "humanface");
    public static NodeDescriptor humanproperty = new("humanproperty", "humanproperty");
    /// <summary>
    /// The field is spelled accesory, while the node string is "accessory".
    /// </summary>
    public static NodeDescriptor accesory = new("accessory", "Accessory");

    public static NodeDescriptor top = new("top", "Top");
    public static NodeDescriptor bottom = new("bottom", "Bottom");

    public static NodeDescriptor color = new("color", "Color");
    public static NodeDescriptor colorValue = new("colorValue", "Color Value");
    public static NodeDescriptor colorString = new("colorString", "Color String");
    public static NodeDescriptor colorSpace = new("colorSpace", "Color Space");


    //vehicle
    public static NodeDescriptor module = new("module", "Module");
    public static NodeDescriptor channel = new("channel", "Channel");
    public static NodeDescriptor type = new("type", "Type");
    public static NodeDescriptor vehicle = new("vehicle", "Vehicle");
    /// <summary>
    /// Vehicle entries from here on mix lowercase strings ("brand") and camel-case strings
    /// ("licensePlate", "countryCode"), and all carry empty display names.
    /// </summary>
    public static NodeDescriptor brand = new("brand", "");
    public static NodeDescriptor model = new("model", "");
    public static NodeDescriptor max = new("max", "");
    public static NodeDescriptor min = new("min", "");
    public static NodeDescriptor licenseplate = new("licensePlate", "");
    public static NodeDescriptor number = new("number", "");
    public static NodeDescriptor countrycode = new("countryCode", "");
    public static NodeDescriptor issuingentity = new("issuingEntity", "");
    public static NodeDescriptor platecolor = new("plateColor", "");

    //Scene Analytics events
    public static NodeDescriptor movement = new("movement", "");
    /// <summary>
    /// Multi-word event strings are camel case, for example "lineCrossing" and "wrongDirection",
    /// while most field names are lowercase.
    /// </summary>
    public static NodeDescriptor imagedir = new("imageDir", "");
    public static NodeDescriptor linecrossing = new("lineCrossing", "");
    public static NodeDescriptor detected = new("detected", "");
    public static NodeDescriptor defocus = new("defocus", "");
    public static NodeDescriptor tampering = new("tampering", "");
    public static NodeDescriptor shock = new("shock", "");
    public static NodeDescriptor motion = new("motion", "");
    public static NodeDescriptor wrongdirection = new("wrongDirection", "");
    public static NodeDescriptor autotracking = new("autoTracking", "");
    public static NodeDescriptor facedetection = new("faceDetection", "");
    public static NodeDescriptor age = new("age", "");
    public static NodeDescriptor gender = new("gender", "");
    public static NodeDescriptor rule = new("rule", "");
    public static NodeDescriptor loitering = new("loitering", "");
    public static NodeDescriptor objectdetection = new("objectDetection", "");
    public static NodeDescriptor counting = new("counting", "");
    public static NodeDescriptor name = new("name", "");
    public static NodeDescriptor countingIndex = new("countingIndex", "");
    public static NodeDescriptor reportType = new("reportType", "");
    public static NodeDescriptor objectType = new("objectType", "");
    public static NodeDescriptor count = new("count", "");
    public static NodeDescriptor tooBright = new("tooBright", "");
    public static NodeDescriptor fog = new("fog", "");
    public static NodeDescriptor temperature = new("temperature", "");
    public static NodeDescriptor maskDetection = new("maskDetection", "");
    public static NodeDescriptor lprecognition = new("lprRecognition", "");
    public static NodeDescriptor group = new("group", "");
    public static NodeDescriptor action = new("action", "");
    public static NodeDescriptor description = new("description", "");
    public static NodeDescriptor appeardisappear = new("appearDisappear", "");

    /// <summary>
    /// Follows the event group and, like most of those entries, has no display name.
    /// </summary>
    public static NodeDescriptor onvifrectformat = new("onvifrectformat", "");

    //Image//
    public static NodeDescriptor previewimage = new("previewimage", "");
    public static NodeDescriptor image = new("image", "Image");
    /// <summary>
    /// Field imagetype maps to "imgtyp", while field trackimagetype below maps to "imagetype".
    /// Looking up by field name and by node string therefore yields different descriptors.
    /// </summary>
    public static NodeDescriptor imagetype = new("imgtyp", "");

    //Track Image//
    public static NodeDescriptor trackimages = new("trackimages", "Track Images");
    public static NodeDescriptor trackid = new("trackid", "Track ID");
    public static NodeDescriptor trackimagetype = new("imagetype", "Track Image Type");
    public static NodeDescriptor frameindex = new("frameindex", "Frame Index in GOP");
    public static NodeDescriptor codectype = new("codectype", "Codec Type");
    /// <summary>
    /// firstseen, bestshot and lastseen are three distinct image descriptors in the track image
    /// group.
    /// </summary>
    public static NodeDescriptor firstseen = new("firstseen", "First Seen Image");
    public static NodeDescriptor bestshot = new("bestshot", "Best Shot Image");
    public static NodeDescriptor lastseen = new("lastseen", "Last Seen Image");

    /// <summary>
    /// The remaining descriptors use lowercase node strings that match their field names. Here
    /// facialhair is the only display name written in camel case, as "FacialHair".
    /// </summary>
    public static NodeDescriptor mask = new("mask", "Mask");
    public static NodeDescriptor opticals = new("opticals", "Opticals");
    public static NodeDescriptor hat = new("hat", "Hat");
    public static NodeDescriptor bag = new("bag", "Bag");
    public static NodeDescriptor wear = new("wear", "Wear");
    public static NodeDescriptor facialhair = new("facialhair", "FacialHair");
    public static NodeDescriptor beard = new("beard", "Beard");
    public static NodeDescriptor face = new("face", "Face");
    public static NodeDescriptor head = new("head", "Head");
    public static NodeDescriptor body = new("body", "Body");
}
