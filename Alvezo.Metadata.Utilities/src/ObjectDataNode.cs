/*
 * Reads object fields from a DataNode.Group tree: identifier, image string, bounding box, best
 * class label, speed, status fields and contact identifiers, plus checks for person and vehicle
 * sub-groups. Each reader looks up child nodes by NodeNames through TryGet or Properties and falls
 * back to a default, such as Guid.Empty, an empty string, zero, a default-constructed box or an
 * empty list, when a node is absent or of another type. ReadClassNode is the only reader that
 * writes: for human parts and gender labels it attaches a humanproperty group and reports the
 * class as human.
 */
using Alvezo.Metadata.Constants;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;

namespace Alvezo.Metadata.Utilities
{
    /// <summary>
    /// Helpers for DataNode.Group that read object properties from
    /// native Alvezo metadata format and ONVIF metadata format.
    /// 
    /// Alvezo objects are represented as Groups with a "classnode" child Group
    /// that contains a "labels" List.
    /// </summary>    

    public static class ObjectDataNode
    {
        public static Guid ReadID(DataNode.Group objectNode)
        {
            // The identifier sits under id in the objectnode child group, not on the object
            // itself; any missing link gives Guid.Empty.
            if (objectNode.TryGet(NodeNames.objectnode.NodeName, out DataNode.Group? objectIdNode)
                && objectIdNode.TryGet(NodeNames.id.NodeName, out DataNode.Uuid? Uuid1) && Uuid1 != null)
            {
                return Uuid1.Value;
            }

            return Guid.Empty;
        }

        public static string ReadImageString(DataNode.Group objectNode)
        {
            // The image String is read directly from the object group; a missing or differently
            // typed node gives an empty string.
            if (objectNode.TryGet(NodeNames.image.NodeName, out DataNode.String? imageNode1) && imageNode1 != null)
            {
                return imageNode1.Value;
            }

            return string.Empty;
        }

        public static TRect_f ReadBoundingBox(DataNode.Group objectNode)
        {
            TRect_f bb = new TRect_f();
            // The path is imagepos, then bounding; a node of another type at either level returns
            // the default-constructed box.
            if (objectNode.Properties.TryGetValue(NodeNames.imagepos.NodeName, out DataNode? imageposnode1))
            {
                if (imageposnode1 is not DataNode.Group imageposnode)
                {
                    return bb;
                }

                float x0 = 0.0f;
                float y0 = 0.0f;
                float x1 = 0.0f;
                float y1 = 0.0f;
                if (imageposnode.Properties.TryGetValue(NodeNames.bounding.NodeName, out DataNode? bounding1))
                {
                    if (bounding1 is not  DataNode.Group bounding)
                    {
                        return bb;
                    }
                    // Coordinates are treated as ONVIF form unless an onvifrectformat Bool says
                    // otherwise, so data without the flag goes through FromOnvifRect.
                    bool onvifCoordinates = true;
                    if (bounding.TryGet(NodeNames.onvifrectformat.NodeName, out DataNode.Bool? onvifRectFormat))
                    {
                        onvifCoordinates = onvifRectFormat.Value;
                    }
                    // Each missing or null corner value stays 0.
                    if (bounding.TryGet(NodeNames.x0.NodeName, out DataNode.Float? x0node1) && x0node1 != null)
                    {
                        x0 = x0node1.Value;
                    }
                    if (bounding.TryGet(NodeNames.y0.NodeName, out DataNode.Float? y0node1) && y0node1 != null)
                    {
                        y0 = y0node1.Value;
                    }
                    if (bounding.TryGet(NodeNames.x1.NodeName, out DataNode.Float? x1node1) && x1node1 != null)
                    {
                        x1 = x1node1.Value;
                    }
                    if (bounding.TryGet(NodeNames.y1.NodeName, out DataNode.Float? y1node1) && y1node1 != null)
                    {
                        y1 = y1node1.Value;
                    }

                    if (onvifCoordinates)
                        bb = TRect_f.FromOnvifRect(x0, y0, x1, y1);
                    else
                        bb = new TRect_f(x0, y0, x1, y1);
                    // Normalization runs on both construction paths, before the box is returned.
                    ValidateBoundingBox(ref bb);

                    return bb;
                }
            }
            return bb;
        }

        private static void ValidateBoundingBox(ref TRect_f boundingBox)
        {
            // Swaps inverted edges so that Left ≤ Right and Top ≤ Bottom, e.g. Left 0.8 and Right
            // 0.3 become 0.3 and 0.8.
            if (boundingBox.Right < boundingBox.Left)
            {
                float du = boundingBox.Left;
                boundingBox.Left = boundingBox.Right;
                boundingBox.Right = du;
            }

            if (boundingBox.Top > boundingBox.Bottom)
            {
                float ho = boundingBox.Bottom;
                boundingBox.Bottom = boundingBox.Top;
                boundingBox.Top = ho;
            }

            // After the swaps, each edge is capped at 1.0; values below 0 are left as they are.
            if (boundingBox.Top > 1.0f)
            {
                boundingBox.Top = 1.0f;
            }
            if (boundingBox.Left > 1.0f)
            {
                boundingBox.Left = 1.0f;
            }
            if (boundingBox.Bottom > 1.0f)
            {
                boundingBox.Bottom = 1.0f;
            }
            if (boundingBox.Right > 1.0f)
            {
                boundingBox.Right = 1.0f;
            }
        }



        /// <summary>
        /// Read object class, with best probability 
        /// </summary>
        /// <param name="objectNode"></param>
        /// <param name="probability"></param>
        /// <returns></returns>
        public static string ReadClassNode(DataNode.Group objectNode, out float probability)
        {
            string bestClassName = string.Empty;
            probability = 0.0f;

            // An empty object group returns an empty name with probability 0 before any lookup.
            if (objectNode.Properties.Count == 0)
            {
                return bestClassName;
            }

            DataNode.Group? objNode;
            if (objectNode is not null)
            {
                objNode = objectNode;
            }
            else
            {
                return bestClassName;
            }

            // The label with the highest likelihood is kept; on a tie the earlier label wins.
            if (objNode.TryGet(NodeNames.classnode.NodeName, out DataNode.Group? classNode)
                && classNode.TryGet(NodeNames.labels.NodeName, out DataNode.List? list))
            {
                // Only Group elements that carry a type String count; a missing likelihood is read
                // as 0, and the first such label is taken even at likelihood 0.
                foreach (DataNode li in list.Elements)
                {
                    if (li is DataNode.Group measurementGroup)
                    {
                        if (measurementGroup.TryGet(NodeNames.type.NodeName, out DataNode.String? nodeType) && nodeType != null)
                        {
                            float labelLikelihood = 0.0f;
                            if (measurementGroup.TryGet(NodeNames.likelihood.NodeName, out DataNode.Float? nodeLikelihood) && nodeLikelihood != null)
                            {
                                labelLikelihood = nodeLikelihood.Value;
                            }

                            if (bestClassName.Length == 0 || labelLikelihood > probability)
                            {
                                bestClassName = nodeType.Value;
                                probability = labelLikelihood;
                            }
                        }
                    }
                }
            }

            // The comparison is exact and case-sensitive against the face, head and body node
            // names and the literals male and female.
            bool isHumanPart = bestClassName == NodeNames.face.NodeName
                || bestClassName == NodeNames.head.NodeName
                || bestClassName == NodeNames.body.NodeName;

            bool isGender = bestClassName == "male" || bestClassName == "female";

            if (isHumanPart || isGender)
            {
                // A humanproperty group is created and attached only when absent, so an existing
                // one is reused and receives the new entries.
                if (!objNode.TryGet(NodeNames.humanproperty.NodeName, out DataNode.Group? humanproperty))
                {
                    humanproperty = DataNode.CreateGroup().Build();
                    objNode.Add(NodeNames.humanproperty.NodeName, humanproperty);
                }

                if (isHumanPart)
                {
                    // The detected label is saved under type or gender before the returned name is
                    // replaced, so callers get human and the detail moves into the node.
                    humanproperty.Add(NodeNames.type.NodeName, bestClassName);
                }

                if (isGender)
                {
                    humanproperty.Add(NodeNames.gender.NodeName, bestClassName);
                }

                bestClassName = NodeNames.human.NodeName;
            }

            
            return bestClassName;
        }

        public static float ReadSpeedMs(DataNode.Group objectNode)
        {
            // Speed comes from the m_s Float inside the speed group; anything else gives 0.
            if (objectNode.TryGet(NodeNames.speed.NodeName, out DataNode.Group? speedNode)
                && speedNode.TryGet(NodeNames.m_s.NodeName, out DataNode.Float? mSnode) && mSnode != null)
            {
                return mSnode.Value;
            }

            return 0.0f;
        }

        public static void ReadStatusProperties(DataNode.Group objectNode, out TrackPushState currentPushState, out ObjectStatus.MotionStatus motionStatus, out float direction)
        {
            // Defaults are set first, so every out value is assigned even on an early return or a
            // missing node.
            currentPushState = TrackPushState.New;
            motionStatus = ObjectStatus.MotionStatus.Stationary;
            direction = 0.0f;

            if (objectNode.Properties.Count == 0)
            {
                return;
            }

            DataNode.Group? objNode;
            if (objectNode is not null)
            {
                objNode = objectNode;
            }
            else
            {
                return;
            }

            // All three fields live in the objectnode child group and are read independently, so
            // one missing field leaves only its own default.
            if (objNode.TryGet(NodeNames.objectnode.NodeName, out DataNode.Group? status))
            {
                // The push state text is parsed case-insensitively into TrackPushState; text that
                // doesn't parse keeps New.
                if(status.TryGet(NodeNames.pushstate.NodeName, out DataNode.String? node_pushState) 
                    && node_pushState != null
                    && Enum.TryParse(node_pushState.Value, true, out TrackPushState pushState))
                {
                    currentPushState = pushState;
                }

                if (status.TryGet(NodeNames.status.NodeName, out DataNode.Int? node_status) 
                    && node_status != null)
                {
                    // The stored integer is cast straight to MotionStatus, so -1, 0 and 1 map to
                    // Unknown, Stationary and Moving.
                    motionStatus = (ObjectStatus.MotionStatus) node_status.Value;
                }

                if (status.TryGet(NodeNames.direction.NodeName, out DataNode.Float? direction_node) 
                    && direction_node != null)
                {
                    direction = direction_node.Value;
                }

            }
        }

        /// <summary>
        /// Extracts the contacts list from a Alvezo frame node.
        /// Contacts represent other objects (bodies) that are related to this frame,
        /// typically pointing to the body object when this node is a head.
        /// </summary>
        /// <param name="frame">The Alvezo frame node to extract contacts from.</param>
        /// <returns>List of UUIDs from contact entries, or empty list if no contacts found.</returns>
        public static List<Guid> ReadContacts(DataNode.Group frame)
        {
            List<Guid> contacts = new List<Guid>();

            if (frame.Properties.Count >= 0
                && frame.TryGet(NodeNames.contacts.NodeName, out DataNode.List? contactsList))
            {
                if (contactsList is not null)
                {
                    foreach (DataNode item in contactsList.Elements)
                    {
                        // Only Group entries with an id Uuid are added; other entries are skipped,
                        // and duplicates are kept in list order.
                        if (item is DataNode.Group contactGroup
                            && contactGroup.TryGet(NodeNames.id.NodeName, out DataNode.Uuid? contactId))
                        {
                            contacts.Add(contactId.Value);
                        }
                    }
                }
            }

            return contacts;
        }

        public static bool HasPersonProperties(DataNode.Group frame)
        {
            // Either a humanproperty or a humanbody group counts; their contents aren't checked.
            return frame.TryGet(NodeNames.humanproperty.NodeName, out DataNode.Group? humanproperty)
                || frame.TryGet(NodeNames.humanbody.NodeName, out DataNode.Group? humanbody);
        }

        public static bool HasVehicleProperties(DataNode.Group frame, string type)
        {
            // A vehicle group counts on its own; a color List counts only when the given type
            // equals the vehicle node name.
            return frame.TryGet(NodeNames.vehicle.NodeName, out DataNode.Group? vehicle)
                || (type == NodeNames.vehicle.NodeName && frame.TryGet(NodeNames.color.NodeName, out DataNode.List? colorInVehicle));
        }
    }
}
