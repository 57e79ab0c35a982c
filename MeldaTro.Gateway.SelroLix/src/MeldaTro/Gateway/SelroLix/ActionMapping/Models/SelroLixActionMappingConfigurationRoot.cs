/*
 * Declares the configuration root for action mappings, plus a built-in default set of them. Each
 * mapping pairs an Action name with an optional Condition expression over a data object, a list of
 * Extensions, and parameter templates that read fields from that same data. The root holds one
 * list of these entries. The static Default property builds that list again on every read. Entries
 * are grouped by event kind. For most kinds there is a person, a vehicle and an object variant
 * that differ only in their Condition and in a few extra parameters.
 */
using Alvezo.Shared.Common.ActionMapping;

namespace MeldaTro.Gateway.SelroLix.ActionMapping.Models;

/// <summary>
/// Adds no checks of its own, so the list is accepted as given: it may be empty, and entries may
/// share an Action or an Id. The defaults themselves reuse one Action: nine entries all use
/// "VCAEventAIGeneric" and are told apart only by their EventName parameter. So Action cannot serve
/// as a unique key, while each default entry does carry its own Guid Id.
/// </summary>
public class SelroLixActionMappingConfigurationRoot
{
    /// <summary>
    /// nameof is evaluated at compile time to the class name itself,
    /// "SelroLixActionMappingConfigurationRoot". Renaming the class therefore silently changes this
    /// string, and with it whatever lookup is done by Key, unless that lookup is renamed too.
    /// </summary>
    public const string Key = nameof(SelroLixActionMappingConfigurationRoot);

    /// <summary>
    /// Because the property is required, every object initializer of this class must assign it or
    /// compilation fails; Default meets this by setting it in its initializer. The property keeps a
    /// public setter, so the whole list can be swapped after construction rather than only edited
    /// in place.
    /// </summary>
    public required List<TemplatedSelroLixActionMappingConfig> SelroLixActionMappings  { get; set; }

    /// <summary>
    /// Holds 28 entries, each with IsEnabled and IsPredefined set to true. Fourteen have a null
    /// Condition: Face Detection, Face Recognition, Object Counting, the nine generic events and
    /// both licence plate entries. The other fourteen gate on a Condition expression. Each Id is
    /// built from a fixed Guid literal, so an entry keeps the same Id on every read even though the
    /// objects themselves are new each time.
    /// </summary>
    public static SelroLixActionMappingConfigurationRoot Default
    {
        // Runs on every read with nothing cached, so two reads return distinct objects with equal
        // content. A caller that edits the returned list, an entry's Extensions or a
        // ParameterTemplates dictionary therefore does not change what the next read of Default
        // returns.
        get
        {
            // Many expressions below pick a class label with the same pipe: data.class.labels |
            // array.sort 'likelihood' | array.last. For labels [{type:'human', likelihood:0.3},
            // {type:'car', likelihood:0.9}], sorting by likelihood puts car last. So Person
            // conditions comparing type with 'human' fail, while Vehicle conditions checking
            // membership in ['vehicle','car','bus','bike','motorbike'] hold. The Object variants
            // test only the detected flag, so one detected event can satisfy both a Person or
            // Vehicle condition and the matching Object condition. The counting entries instead
            // test data.counting.objectType directly.
            return new SelroLixActionMappingConfigurationRoot
            {
                SelroLixActionMappings =
                [
                    // Video Content Analytics

                    // Line Crossing
                    new TemplatedSelroLixActionMappingConfig
                    {
                        // This first entry shows the pattern most detection entries follow.
                        // Extensions names the data sections the entry reads: source, the event
                        // section, time and, here, class. Condition is an expression over data
                        // that must hold for the mapping to apply. Each ParameterTemplates value
                        // is an expression producing one named parameter. Mask is a multi-line raw
                        // string holding an if/else template that yields __True or __False
                        // depending on the top label's mask field. VehicleClass, in the vehicle
                        // entries, chains object.default at each step: with no
                        // data.vehicle.type.labels, [] sorts to nothing, last gives nothing, {}
                        // has no type, and the result falls back to 0.
                        Name = "Person Line Crossing",
                        Action = "VCACrossingLineAIPerson",
                        Extensions =
                        [
                            "source",
                            "lineCrossing",
                            "time",
                            "class"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = "data.lineCrossing.detected && (data.class.labels | array.sort 'likelihood' | array.last).type == 'human'",
                        Id = new Guid("{54F51F09-DE9D-40CF-93A4-4E2CAC1790C0}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "Direction", "data.movement?.imageDir" },
                            {
                                "Mask",
                                """
                                if (data.class.labels | array.sort 'likelihood' | array.last).mask
                                __True
                                else
                                __False
                                end
                                """
                            },
                            { "Gender", "(data.class.labels | array.sort 'likelihood' | array.last).gender" },
                            { "PositionX", "data.imagePos.center.x" },
                            { "PositionY", "data.imagePos.center.y" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Vehicle Line Crossing",
                        Action = "VCACrossingLineAICar",
                        Extensions =
                        [
                            "source",
                            "lineCrossing",
                            "time",
                            "class"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = "data.lineCrossing.detected && (['vehicle', 'car', 'bus', 'bike', 'motorbike'] | array.contains (data.class.labels | array.sort 'likelihood' | array.last).type)",
                        Id = new Guid("{1ACCBE69-5469-423D-A722-5B522F45ABB6}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            {
                                "VehicleClass",
                                "(data.vehicle.type.labels | object.default [] | array.sort 'likelihood' | array.last | object.default {}).type | object.default 0"
                            },
                            { "Direction", "data.movement?.imageDir" },
                            { "Make", "data.vehicle.brand.label" },
                            { "PositionX", "data.imagePos.center.x" },
                            { "PositionY", "data.imagePos.center.y" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Object Line Crossing",
                        Action = "VCACrossingLineAIObject",
                        Extensions =
                        [
                            "source",
                            "lineCrossing",
                            "time"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = "data.lineCrossing.detected",
                        Id = new Guid("{5D01B4E1-8101-4D83-BC98-BC99851FF015}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "Direction", "data.movement?.imageDir" },
                            { "PositionX", "data.imagePos.center.x" },
                            { "PositionY", "data.imagePos.center.y" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },

                    // Intrusion
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Person Intrusion",
                        Action = "VCAIntrusionAIPerson",
                        Extensions =
                        [
                            "source",
                            "appearDisappear",
                            "time",
                            "class"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = "data.appearDisappear.detected && (data.class.labels | array.sort 'likelihood' | array.last).type == 'human'",
                        Id = new Guid("{9F21BCC6-20DA-484E-8E35-806CD6311640}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "Direction", "data.movement?.imageDir" },
                            {
                                "Mask",
                                """
                                if (data.class.labels | array.sort 'likelihood' | array.last).mask
                                __True
                                else
                                __False
                                end
                                """
                            },
                            { "Gender", "(data.class.labels | array.sort 'likelihood' | array.last).gender" },
                            { "PositionX", "data.imagePos.center.x" },
                            { "PositionY", "data.imagePos.center.y" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Vehicle Intrusion",
                        Action = "VCAIntrusionAICar",
                        Extensions =
                        [
                            "source",
                            "appearDisappear",
                            "time",
                            "class"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = "data.appearDisappear.detected  && (['vehicle', 'car', 'bus', 'bike', 'motorbike'] | array.contains (data.class.labels | array.sort 'likelihood' | array.last).type)",
                        Id = new Guid("{B81880E9-C052-4AFF-A8DF-E2899F22CE68}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            {
                                "VehicleClass",
                                "(data.vehicle.type.labels | object.default [] | array.sort 'likelihood' | array.last | object.default {}).type | object.default 0"
                            },
                            { "Direction", "data.movement?.imageDir" },
                            { "Make", "data.vehicle.brand.label" },
                            { "PositionX", "data.imagePos.center.x" },
                            { "PositionY", "data.imagePos.center.y" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Object Intrusion",
                        Action = "VCAIntrusionAIObject",
                        Extensions =
                        [
                            "source",
                            "appearDisappear",
                            "time"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = "data.appearDisappear.detected",
                        Id = new Guid("{29C81287-604E-4DD8-9BD0-6BCBB05E3E0B}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "Direction", "data.movement?.imageDir" },
                            { "PositionX", "data.imagePos.center.x" },
                            { "PositionY", "data.imagePos.center.y" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },

                    // Face Detection
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Face Detection",
                        Action = "VCAFaceDetectionAIPerson",
                        Extensions = ["source", "faceDetection", "time"],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = null,
                        Id = new Guid("{6042393C-2A57-4B1D-92A2-7E9199677D77}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "Gender", "(data.class.labels | array.sort 'likelihood' | array.last).gender" },
                            {
                                "Mask",
                                """
                                if (data.class.labels | array.sort 'likelihood' | array.last).mask
                                __True
                                else
                                __False
                                end
                                """
                            },
                            { "RuleName", "data.rule.name" },
                            { "PositionX", "data.imagePos.center.x" },
                            { "PositionY", "data.imagePos.center.y" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },

                    // Face Recognition
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Face Recognition",
                        Action = "FaceRecResult",
                        Extensions = ["source", "faceRecognition", "time"],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = null,
                        Id = new Guid("{A1B2C3D4-E5F6-47A8-9B0C-1D2E3F4A5B6C}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "Gender", "(data.class.labels | array.sort 'likelihood' | array.last).gender" },
                            { "Time", "data.time.local" },
                            { "Confidence", "data.faceRecognition.likelihood" },
                            { "Name", "data.faceRecognition.name" },
                            { "Group", "data.faceRecognition.group" },
                            { "String2", "data.faceRecognition.description" },
                            { "Age", "(data.class.labels | array.sort 'likelihood' | array.last).age.min" }
                        }
                    },

                    // Object Detection
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Person Detection",
                        Action = "VCAObjectDetectionAIPerson",
                        Extensions =
                        [
                            "source",
                            "objectDetection",
                            "time",
                            "class"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition =
                            "data.objectDetection.detected  &&  (data.class.labels | array.sort 'likelihood' | array.last).type == 'human' ",
                        Id = new Guid("{DF2D4FF1-E2BA-4FC1-B004-09707BC21B7E}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "Direction", "data.movement?.imageDir" },
                            {
                                "Mask",
                                """
                                if (data.class.labels | array.sort 'likelihood' | array.last).mask
                                __True
                                else
                                __False
                                end
                                """
                            },
                            { "Gender", "(data.class.labels | array.sort 'likelihood' | array.last).gender" },
                            { "RuleName", "data.rule.name" },
                            { "PositionX", "data.imagePos.center.x" },
                            { "PositionY", "data.imagePos.center.y" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Vehicle Detection",
                        Action = "VCAObjectDetectionAICar",
                        Extensions =
                        [
                            "source",
                            "objectDetection",
                            "time",
                            "class"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = "data.objectDetection.detected && (['vehicle', 'car', 'bus', 'bike', 'motorbike'] | array.contains (data.class.labels | array.sort 'likelihood' | array.last).type)",
                        Id = new Guid("{438A76C5-1C16-4697-A4F2-89CAADF7A443}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            {
                                "VehicleClass",
                                "(data.vehicle.type.labels | object.default [] | array.sort 'likelihood' | array.last | object.default {}).type | object.default 0"
                            },
                            { "Direction", "data.movement?.imageDir" },
                            { "Make", "data.vehicle.brand.label" },
                            { "RuleName", "data.rule.name" },
                            { "PositionX", "data.imagePos.center.x" },
                            { "PositionY", "data.imagePos.center.y" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Object Detection",
                        Action = "VCAObjectDetectionAIObject",
                        Extensions =
                        [
                            "source",
                            "objectDetection",
                            "time"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = "data.objectDetection.detected",
                        Id = new Guid("{F16F255F-7533-4C56-B228-2C5209C5C8C2}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "Direction", "data.movement?.imageDir" },
                            { "RuleName", "data.rule.name" },
                            { "ObjectClass", "(data.class.labels | array.sort 'likelihood' | array.last).type" },
                            { "PositionX", "data.imagePos.center.x" },
                            { "PositionY", "data.imagePos.center.y" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },

                    // Loitering
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Person Loitering",
                        Action = "VCALoiteringAIPerson",
                        Extensions =
                        [
                            "source",
                            "loitering",
                            "time",
                            "class"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = "data.loitering.detected  &&  (data.class.labels | array.sort 'likelihood' | array.last).type == 'human'",
                        Id = new Guid("{C362E6C3-3AE2-4ECA-BE7C-3824C1AAB8DF}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            {
                                "Mask",
                                """
                                if (data.class.labels | array.sort 'likelihood' | array.last).mask
                                __True
                                else
                                __False
                                end
                                """
                            },
                            { "Gender", "(data.class.labels | array.sort 'likelihood' | array.last).gender" },
                            { "RuleName", "data.rule.name" },
                            { "PositionX", "data.imagePos.center.x" },
                            { "PositionY", "data.imagePos.center.y" },
                            { "Since", "data.loitering.since" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Vehicle Loitering",
                        Action = "VCALoiteringAICar",
                        Extensions =
                        [
                            "source",
                            "loitering",
                            "time",
                            "class"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = "data.loitering.detected && (['vehicle', 'car', 'bus', 'bike', 'motorbike'] | array.contains (data.class.labels | array.sort 'likelihood' | array.last).type)",
                        Id = new Guid("{23FFD69C-D99A-465E-BFA5-E1C0A812C502}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            {
                                "VehicleClass",
                                "(data.vehicle.type.labels | object.default [] | array.sort 'likelihood' | array.last | object.default {}).type | object.default 0"
                            },
                            { "Make", "data.vehicle.brand.label" },
                            { "RuleName", "data.rule.name" },
                            { "PositionX", "data.imagePos.center.x" },
                            { "PositionY", "data.imagePos.center.y" },
                            { "Since", "data.loitering.since" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Object Loitering",
                        Action = "VCALoiteringAIObject",
                        Extensions =
                        [
                            "source",
                            "loitering",
                            "time"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = "data.loitering.detected",
                        Id = new Guid("{0C128AE7-9C74-48A1-9B7B-8ADE5E38C924}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "ObjectClass", "(data.class.labels | array.sort 'likelihood' | array.last).type" },
                            { "RuleName", "data.rule.name" },
                            { "PositionX", "data.imagePos.center.x" },
                            { "PositionY", "data.imagePos.center.y" },
                            { "Since", "data.loitering.since" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },

                    // Counting
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Person Counting",
                        Action = "VCACountingAIPerson",
                        Extensions =
                        [
                            "source",
                            "counting",
                            "time"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = "data.counting.objectType == 'human' ",
                        Id = new Guid("{B781ADC2-F8EC-48FF-9F9D-BA2FB2DE39A8}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "Direction", "data.movement?.imageDir" },
                            { "TotalCount", "data.counting.count" },
                            {
                                "Mask",
                                """
                                if (data.class.labels | array.sort 'likelihood' | array.last).mask
                                __True
                                else
                                __False
                                end
                                """
                            },
                            { "Gender", "(data.class.labels | array.sort 'likelihood' | array.last).gender" },
                            { "RuleName", "data.rule.name" },
                            { "PositionX", "data.imagePos.center.x" },
                            { "PositionY", "data.imagePos.center.y" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Vehicle Counting",
                        Action = "VCACountingAICar",
                        Extensions =
                        [
                            "source",
                            "counting",
                            "time"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = "['vehicle', 'car', 'bus', 'bike', 'motorbike'] | array.contains data.counting.objectType",
                        Id = new Guid("{D663703E-A809-42E5-A0E8-C058F247D5A2}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "Direction", "data.movement?.imageDir" },
                            { "TotalCount", "data.counting.count" },
                            {
                                "VehicleClass",
                                "(data.vehicle.type.labels | object.default [] | array.sort 'likelihood' | array.last | object.default {}).type | object.default 0"
                            },
                            { "Make", "data.vehicle.brand.label" },
                            { "RuleName", "data.rule.name" },
                            { "PositionX", "data.imagePos.center.x" },
                            { "PositionY", "data.imagePos.center.y" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Object Counting",
                        Action = "VCACountingAIObject",
                        Extensions =
                        [
                            "source",
                            "counting",
                            "time"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = null,
                        Id = new Guid("{BB2F2D4E-2760-470E-B3C7-A8CB95BA33CE}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "Direction", "data.movement?.imageDir" },
                            { "TotalCount", "data.counting.count" },
                            { "ObjectClass", "data.counting.objectType" },
                            { "RuleName", "data.rule.name" },
                            { "PositionX", "data.imagePos.center.x" },
                            { "PositionY", "data.imagePos.center.y" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },

                    // Tampering
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Tampering Detection",
                        Action = "VCAEventAIGeneric",
                        Extensions =
                        [
                            "source",
                            "tampering",
                            "time"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = null,
                        Id = new Guid("{A7F803E3-C6FF-4868-87A9-8436CBC6CD2D}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "EventName", "__Tampering" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },

                    // Defocus
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Defocus Detection",
                        Action = "VCAEventAIGeneric",
                        Extensions =
                        [
                            "source",
                            "defocus",
                            "time"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = null,
                        Id = new Guid("{C15B91AA-91C4-47D7-82B9-C643AB591A96}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "EventName", "__Defocus" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },

                    // Shock
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Shock Detection",
                        Action = "VCAEventAIGeneric",
                        Extensions =
                        [
                            "source",
                            "shock",
                            "time"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = null,
                        Id = new Guid("{9575EF5C-091A-470A-915F-E6082A4DB791}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "EventName", "__Shock" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },

                    // Too Bright
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Too Bright Detection",
                        Action = "VCAEventAIGeneric",
                        Extensions =
                        [
                            "source",
                            "tooBright",
                            "time"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = null,
                        Id = new Guid("{5A40E10C-691A-4197-91F8-168D851BFF45}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "EventName", "__TooBright" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },

                    // Fog
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Fog Detection",
                        Action = "VCAEventAIGeneric",
                        Extensions =
                        [
                            "source",
                            "fog",
                            "time"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = null,
                        Id = new Guid("{9DE518B1-4D3B-4990-9631-9D98AF58C1AF}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "EventName", "__Fog" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },

                    // Temperature
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Temperature Detection",
                        Action = "VCAEventAIGeneric",
                        Extensions =
                        [
                            "source",
                            "temperature",
                            "time"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = null,
                        Id = new Guid("{5BBE0039-8A63-4F3F-BC3F-865158E79766}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "EventName", "__Temperature" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },

                    // Motion
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Motion Detection",
                        Action = "VCAEventAIGeneric",
                        Extensions =
                        [
                            "source",
                            "motion",
                            "time"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = null,
                        Id = new Guid("{97FCEF9E-6646-488A-AC30-D3DFA99855A0}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "EventName", "__Motion" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },

                    // Wrong Direction
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Wrong Direction",
                        Action = "VCAEventAIGeneric",
                        Extensions =
                        [
                            "source",
                            "wrongDirection",
                            "time"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = null,
                        Id = new Guid("{2B6AFFF0-E3D0-48B8-A674-4188F830A777}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "EventName", "__WrongDirection" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },

                    // Auto Tracking
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Auto tracking",
                        Action = "VCAEventAIGeneric",
                        Extensions =
                        [
                            "source",
                            "autoTracking",
                            "time"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = null,
                        Id = new Guid("{9052E08B-041C-4CFC-81FF-816BD52D1E55}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "EventName", "__AutoTracking" },
                            { "TimeStamp", "data.time.local" }
                        }
                    },

                    // Licenseplate Recognition
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Licenseplate Recognition",
                        Action = "LPRRecognition",
                        Extensions =
                        [
                            "source",
                            "licensePlate",
                            "time"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = null,
                        Id = new Guid("{C0D35D75-4215-459A-9F42-D890EA9EA0AF}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "PlateNo", "data.licensePlate.number" },
                            { "Country", "data.licensePlate.countryCode" },
                            { "PlateColour", "data.licensePlate.plateColor" },
                            { "City", "data.licensePlate.issuingEntity" },
                            { "Channel", "data.source.channel" },
                            { "TimeStamp", "data.time.local" },
                            { "Direction", "data.movement?.imageDir" }
                        }
                    },
                    new TemplatedSelroLixActionMappingConfig
                    {
                        Name = "Licenseplate Recognition AI",
                        Action = "VCALicenseplateRecognitionAI",
                        Extensions =
                        [
                            "source",
                            "lpRecognition",
                            "time"
                        ],
                        IsEnabled = true,
                        IsPredefined = true,
                        Condition = null,
                        Id = new Guid("{A85AF407-54CE-47A3-B451-6AAF3DBF2D10}"),
                        ParameterTemplates = new Dictionary<string, string>
                        {
                            { "Channel", "data.source.channel" },
                            { "LicensePlate", "data.lpRecognition.name" },
                            { "Group", "data.lpRecognition.group" },
                            { "LprAction", "data.lpRecognition.action" },
                            { "Description", "data.lpRecognition.description" },
                            { "TimeStamp", "data.time.local" }
                        }
                    }
                ]
            };
        }
    }
}
