/*
 * Declares the shape of metadata extension nodes by registering one schema per node name with a
 * caller-supplied ISchemaRegistry. The single method builds each ExtensionSchema inline from
 * nested GroupSchema, ListSchema and ValueSchema objects and passes it to Register under a key.
 * That key comes either from Constants.NodeNames or from a string literal. Schemas with IsEvent
 * set to true describe events. The others describe descriptive nodes such as time, object
 * reference, source, image position, classification, movement, age, gender and rule. The class
 * holds no state, so all it contributes lives in the registry once the call returns.
 */
namespace Alvezo.Metadata.Common;

using Alvezo.Metadata;

/// <summary>
/// Keeps no fields and caches nothing. Calling RegisterSchemas a second time submits every schema
/// again, and what a repeated key does is decided by the registry's Register, not here.
/// </summary>
public static class ExtensionSchemas
{
    /// <summary>
    /// Registrations run in source order, one Register call per node, and the method returns
    /// nothing. A null registry fails with a NullReferenceException at the first Register call,
    /// because no check comes before it. Each Properties block is a nested object initializer: its
    /// entries assign through the indexer of the Properties object the new schema already holds, so
    /// that object must exist right after construction. Under the classification node, labels is a
    /// ListSchema whose Element describes every list entry, each with a type and a likelihood. In
    /// StringEnum calls the value after the description is one of the listed options, for example
    /// "Human" among the label types and "left" among the eight image directions.
    /// </summary>
    public static void RegisterSchemas(ISchemaRegistry schemaRegistry)
    {
        // TIME

        schemaRegistry.Register(Constants.NodeNames.time.NodeName, new ExtensionSchema
        {
            Description = "Detection time",
            Properties = {
                [Constants.NodeNames.local.NodeName] = ValueSchema.String("iso time string", "2024-05-17T11:09:49.502+02:00"),
            },
        });

        // OBJECT TRACKING

        schemaRegistry.Register(Constants.NodeNames.objectnode.NodeName, new ExtensionSchema
        {
            Description = "Object tracking reference",
            Properties = {
                [Constants.NodeNames.id.NodeName] = ValueSchema.Uuid("object id", "C50F22C8-D91E-4C81-B46F-4A088BC7EAA5"),
            },
        });

        // SOURCE META INFORMATION

        schemaRegistry.Register(Constants.NodeNames.source.NodeName, new ExtensionSchema
        {
            Description = "Emitter reference information",
            Properties = {
                [Constants.NodeNames.module.NodeName] = ValueSchema.Uuid("Origin module id", "C50F22C8-D91E-4C81-B46F-4A088BC7EAA0"),
                [Constants.NodeNames.channel.NodeName] = ValueSchema.Uuid("Mapped media channel id", "C50F22C8-D91E-4C81-B46F-4A088BC7EAA1"),
            },
        });

        // IMAGEPOS

        schemaRegistry.Register(Constants.NodeNames.imagepos.NodeName, new ExtensionSchema
        {
            Description = "Image position information in normalized frame coordinates.",
            Properties =
            {
                [Constants.NodeNames.bounding.NodeName] = new GroupSchema
                {
                    Description = "Bounding rectangle",
                    Properties =
                    {
                        [Constants.NodeNames.x0.NodeName] = ValueSchema.Float("min x", 0.1f),
                        [Constants.NodeNames.y0.NodeName] = ValueSchema.Float("min y", 0.2f),
                        [Constants.NodeNames.x1.NodeName] = ValueSchema.Float("max x", 0.3f),
                        [Constants.NodeNames.y1.NodeName] = ValueSchema.Float("max y", 0.6f),
                    },
                },
                [Constants.NodeNames.center.NodeName] = new GroupSchema
                {
                    Description = "Center of gravity",
                    Properties =
                    {
                        [Constants.NodeNames.x.NodeName] = ValueSchema.Float("x", 0.35f),
                        [Constants.NodeNames.y.NodeName] = ValueSchema.Float("y", 0.4f),
                    },
                },
            },
        });

        // CLASSIFICATION

        schemaRegistry.Register(
            Constants.NodeNames.classnode.NodeName,
            new ExtensionSchema
            {
                Description = "Object classification",
                Properties =
                {
                    [Constants.NodeNames.labels.NodeName] = new ListSchema
                    {
                        Description = "Label candidates",
                        Element = new GroupSchema
                        {
                            Properties =
                            {
                                [Constants.NodeNames.type.NodeName] = ValueSchema.StringEnum(
                                    "classification label",
                                    "Human",
                                    [
                                        "Vehicle",
                                        "Human",
                                    ]
                                ),
                                [Constants.NodeNames.likelihood.NodeName] = ValueSchema.Float("label likelihood", 0.74f),
                            },
                        },
                    },
                },
            }
        );

        // CLASSIFICATION - VEHICLE NODE

        schemaRegistry.Register(
            "vehicle",
            new ExtensionSchema
            {
                Description = "Vehicle classification",
                Properties =
                {
                    ["type"] = new GroupSchema
                    {
                        Description = "Vehicle class / type",
                        Properties =
                        {
                            ["label"] = ValueSchema.StringEnum("Classification label", "car", [
                                "car",
                                "vehicle",
                                "bus",
                                "bike",
                                "motorbike",
                            ]),
                            ["likelihood"] = ValueSchema.Float("Label likelihood", 0.74f),
                        },
                    },
                    ["brand"] = new GroupSchema
                    {
                        Description = "Vehicle brand / make",
                        Properties =
                        {
                            ["label"] = ValueSchema.String("Classification label", "Audi"),
                            ["likelihood"] = ValueSchema.Float("Label likelihood", 0.74f),
                        },
                    },
                    ["model"] = new GroupSchema
                    {
                        Description = "Vehicle model",
                        Properties =
                        {
                            ["label"] = ValueSchema.String("Classification label", "A3"),
                            ["likelihood"] = ValueSchema.Float("Label likelihood", 0.74f),
                        },
                    },
                    ["color"] = new GroupSchema
                    {
                        Description = "Vehicle color",
                        Properties =
                        {
                            ["name"] = ValueSchema.String("Name of the color", "red"),
                            ["likelihood"] = ValueSchema.Float("Color likelihood", 0.8f),
                        },
                    },
                },
            }
        );

        // CLASSIFICATION - LICENSE PLATE NODE

        schemaRegistry.Register(
            "licensePlate",
            new ExtensionSchema
            {
                Description = "Licenseplate information",
                Properties =
                {
                    ["number"] = ValueSchema.String("",  "SUJW1666"),
                    ["likelihood"] = ValueSchema.Float("Likelihood of detection", 0.0f),
                    ["type"] = ValueSchema.String("Plate type", ""),
                    ["countryCode"] = ValueSchema.String("CountryCode of the plate",  "D"),
                    ["issuingEntity"] = ValueSchema.String("Issuing entity", ""),
                    ["plateColor"] = ValueSchema.String("color of the plate", "blue"),
                },
            }
        );
        // MOVEMENT

        schemaRegistry.Register(
            Constants.NodeNames.movement.NodeName,
            new ExtensionSchema
            {
                Description = "Movement information",
                Properties =
                {
                    [Constants.NodeNames.imagedir.NodeName] = ValueSchema.StringEnum(
                        "Direction of the movement in the image plane",
                        "left",
                        [
                            "up",
                            "upleft",
                            "left",
                            "downleft",
                            "down",
                            "downright",
                            "right",
                            "upright",
                        ]
                    ),
                },
            }
        );

        // EVENTS

        schemaRegistry.Register(
            Constants.NodeNames.linecrossing.NodeName,
            new ExtensionSchema
            {
                IsEvent = true,
                Description = "line crossing event",
                Properties =
                {
                    [Constants.NodeNames.detected.NodeName] = ValueSchema.Bool("is detected?", true),
                },
            }
        );

        // The license plate recognition event takes all five property keys from
        // Constants.NodeNames. Its action is a StringEnum limited to allow, block and undefined,
        // and the value given after the description is "allow". The faceRecognition node further
        // down declares its action as a plain String, so only this node restricts the choices.
        schemaRegistry.Register(
            Constants.NodeNames.lprecognition.NodeName,
            new ExtensionSchema
            {
                IsEvent = true,
                Description = "license plate recognition event",
                Properties =
                {
                    [Constants.NodeNames.name.NodeName] = ValueSchema.Bool("is detected?", true),
                    [Constants.NodeNames.likelihood.NodeName] = ValueSchema.Float("likelihood of detection", 0.95f),
                    [Constants.NodeNames.group.NodeName] = ValueSchema.String("Group of the license plate", "Employee"),
                    [Constants.NodeNames.action.NodeName] = ValueSchema.StringEnum(
                        "Action type",
                        "allow",
                        [
                            "allow",
                            "block",
                            "undefined",
                        ]
                    ),
                    [Constants.NodeNames.description.NodeName] = ValueSchema.String(
                        "Detailed info for license plate",
                        "Jone Doe"
                    ),
                },
            }
        );

        // Appear/disappear has the same shape as line crossing: an event whose only property is
        // the detected Bool. The blocks that follow repeat this shape and differ only in their key
        // and Description.
        schemaRegistry.Register(
            Constants.NodeNames.appeardisappear.NodeName,
            new ExtensionSchema
            {
                IsEvent = true,
                Description = "Appear Disappear event",
                Properties =
                {
                    [Constants.NodeNames.detected.NodeName] = ValueSchema.Bool("is detected?", true),
                },
            }
        );

        // Every single-flag event in this run reads its property key from
        // Constants.NodeNames.detected, so changing that constant renames the flag in all of them
        // at once. The events later in the method that write "detected" as a literal would keep
        // the old name.
        schemaRegistry.Register(
            Constants.NodeNames.defocus.NodeName,
            new ExtensionSchema
            {
                IsEvent = true,
                Description = "Defocus event",
                Properties =
                {
                    [Constants.NodeNames.detected.NodeName] = ValueSchema.Bool("is detected?", true),
                },
            }
        );

        // The tampering event is keyed by its own constant, so only the registration key and the
        // Description tell it apart from the neighbouring flag events.
        schemaRegistry.Register(
            Constants.NodeNames.tampering.NodeName,
            new ExtensionSchema
            {
                IsEvent = true,
                Description = "Tampering event",
                Properties =
                {
                    [Constants.NodeNames.detected.NodeName] = ValueSchema.Bool("is detected?", true),
                },
            }
        );

        // The shock event carries only the detected Bool, with true as the value given after its
        // description.
        schemaRegistry.Register(
            Constants.NodeNames.shock.NodeName,
            new ExtensionSchema
            {
                IsEvent = true,
                Description = "Shock event",
                Properties =
                {
                    [Constants.NodeNames.detected.NodeName] = ValueSchema.Bool("is detected?", true),
                },
            }
        );

        // The motion detection event has the same single-flag shape. Its key is
        // Constants.NodeNames.motion, which is separate from the movement node registered earlier
        // that holds the image direction.
        schemaRegistry.Register(
            Constants.NodeNames.motion.NodeName,
            new ExtensionSchema
            {
                IsEvent = true,
                Description = "motion detection event",
                Properties =
                {
                    [Constants.NodeNames.detected.NodeName] = ValueSchema.Bool("is detected?", true),
                },
            }
        );

        // Wrong direction is flagged only by detected. The movement direction itself sits in the
        // separate movement node under imagedir, not in this event.
        schemaRegistry.Register(
            Constants.NodeNames.wrongdirection.NodeName,
            new ExtensionSchema
            {
                IsEvent = true,
                Description = "Wrong direction event",
                Properties =
                {
                    [Constants.NodeNames.detected.NodeName] = ValueSchema.Bool("is detected?", true),
                },
            }
        );

        // The auto tracking event uses the shared detected flag and no further properties.
        schemaRegistry.Register(
            Constants.NodeNames.autotracking.NodeName,
            new ExtensionSchema
            {
                IsEvent = true,
                Description = "Auto tracking event",
                Properties =
                {
                    [Constants.NodeNames.detected.NodeName] = ValueSchema.Bool("is detected?", true),
                },
            }
        );

        // Face detection is the only constant-keyed flag event with two Bool properties, detected
        // and face, both keyed through Constants.NodeNames.
        schemaRegistry.Register(
            Constants.NodeNames.facedetection.NodeName,
            new ExtensionSchema
            {
                IsEvent = true,
                Description = "Face detection event",
                Properties =
                {
                    [Constants.NodeNames.detected.NodeName] = ValueSchema.Bool("is detected?", true),
                    [Constants.NodeNames.face.NodeName] = ValueSchema.Bool("is detected?", true),
                },
            }
        );

        // Both the node key and the inner group key are the literal "age", so the range sits one
        // level down: the path reads age, then age, then min or max. Both bounds are Int values,
        // with 25 and 34 given, which frames a range of ten whole years counted inclusively.
        schemaRegistry.Register(
            "age",
            new ExtensionSchema
            {
                Description = "label age",
                Properties =
                {
                    ["age"] = new GroupSchema
                    {
                        Description = "Age range",
                        Properties = {
                            ["min"] = ValueSchema.Int("range minimum", 25),
                            ["max"] = ValueSchema.Int("range maximum", 34),
                        },
                    },
                },
            }
        );


        // Gender is a StringEnum limited to male and female, with "male" given. The
        // faceRecognition event declares its own gender as a plain String, so that property is not
        // bound to this list.
        schemaRegistry.Register(
            "gender",
            new ExtensionSchema
            {
                Description = "label gender",
                Properties =
                {
                    ["gender"] = ValueSchema.StringEnum("gender of person detected", "male", [
                        "male",
                        "female",
                    ]),
                },
            }
        );
 
        // The rule node leaves IsEvent unset and carries a single String name, with "Rule1" given
        // after the description.
        schemaRegistry.Register(
            "rule",
            new ExtensionSchema
            {
                Description = "Rule engine parameters",
                Properties =
                {
                    ["name"] = ValueSchema.String("Name of the Rule", "Rule1"),
                },
            }
        );
        // From here on, both the node keys and the property keys are string literals rather than
        // Constants.NodeNames entries. The since property is declared as a String holding an ISO
        // timestamp, matching how the time node declares local, so no date type is enforced by the
        // schema.
        schemaRegistry.Register(
            "loitering",
            new ExtensionSchema
            {
                IsEvent = true,
                Description = "Loitering detection event",
                Properties =
                {
                    ["detected"] = ValueSchema.Bool("is detected?", true),
                    ["since"]= ValueSchema.String("Time (iso time stamp) from which the object is loitering",  "2024-09-23T09:57:56.622Z"),
                },

            }
        );
        // Object detection uses the literal "detected" key, which holds the same text pattern as
        // the constant-keyed flag events but is not tied to Constants.NodeNames.detected.
        schemaRegistry.Register(
            "objectDetection",
            new ExtensionSchema
            {
                IsEvent = true,
                Description = "Object detection event",
                Properties =
                {
                    ["detected"] = ValueSchema.Bool("is detected?", true),
                },
            }
        );
        // The counting event mixes types. countingIndex and count are Int values with 1 and 100
        // given after their descriptions, while name, reportType and objectType are Strings.
        schemaRegistry.Register(
            "counting",
            new ExtensionSchema
            {
                IsEvent = true,
                Description = "Counting event",
                Properties =
                {
                    ["name"] = ValueSchema.String("",""),
                    ["countingIndex"] = ValueSchema.Int("",1),
                    ["reportType"] = ValueSchema.String("",""),
                    ["objectType"] = ValueSchema.String("",""),
                    ["count"] = ValueSchema.Int("",100),
                },
            }
        );
        // The image too bright event is a literal-keyed single-flag event, using the same shape as
        // the flag events above.
        schemaRegistry.Register(
            "tooBright",
            new ExtensionSchema
            {
                IsEvent = true,
                Description = "Image too bright event",
                Properties =
                {
                    ["detected"] = ValueSchema.Bool("is detected?", true),
                },
            }
        );
        // The fog event also carries only the literal-keyed detected Bool.
        schemaRegistry.Register(
            "fog",
            new ExtensionSchema
            {
                IsEvent = true,
                Description = "Fog event",
                Properties =
                {
                    ["detected"] = ValueSchema.Bool("is detected?", true),
                },
            }
        );
        // The temperature event declares only the detected flag and no numeric reading, so a
        // temperature value cannot be described by this schema.
        schemaRegistry.Register(
            "temperature",
            new ExtensionSchema
            {
                IsEvent = true,
                Description = "Temperature event",
                Properties =
                {
                    ["detected"] = ValueSchema.Bool("is detected?", true),
                },
            }
        );

        // The mask detection event is one more literal-keyed event whose only property is
        // detected.
        schemaRegistry.Register(
            "maskDetection",
            new ExtensionSchema
            {
                IsEvent = true,
                Description = "Mask detection event",
                Properties =
                {
                    ["detected"] = ValueSchema.Bool("is detected?", true),
                },
            }
        );

        // Face recognition is the last registration and the largest literal-keyed event, with
        // seven properties. Only likelihood is a Float, given as 0.95. The id, gender, action and
        // group properties are plain Strings, so none of them is limited to a fixed list, unlike
        // the gender node and the license plate recognition action.
        schemaRegistry.Register(
            "faceRecognition",
            new ExtensionSchema
            {
                IsEvent = true,
                Description = "Face recognition event",
                Properties =
                {
                    ["name"] = ValueSchema.String("recognized name",  "John Doe"),
                    ["likelihood"] = ValueSchema.Float("recognition likelihood", 0.95f),
                    ["gender"] = ValueSchema.String("gender", "male"),
                    ["id"] = ValueSchema.String("enrollment ID", "John Doe"),
                    ["action"] = ValueSchema.String("action", "Recognized"),
                    ["group"] = ValueSchema.String("group", "Staff"),
                    ["description"] = ValueSchema.String("description",  "Face recognized in FOV"),
                },
            }
        );
    }
}
