/*
 * Accumulates a tracked person's attributes across frames as vote counts, so each attribute
 * reports its most often observed value. A record is built either empty from an id or by parsing
 * an object node's human property and human body groups. Update merges another record for the same
 * id by casting one vote per attribute that record has observed. GetBuffer writes the winning
 * values back into a data-node group under the same node names. MediaChannel is not voted on: it
 * follows the last merged record.
 */
using Alvezo.Metadata.Constants;
using Alvezo.Metadata.Utilities.Interfaces;

namespace Alvezo.Metadata.Utilities;

public class TPersonProperties : IMetaDataProperties<TPersonProperties>
{



    /// <summary>
    /// Creates a record with no observations. Until votes arrive, reads return (-1, -1), empty
    /// strings or false. MediaChannel is required, so callers must set it in an object initializer.
    /// </summary>
    public TPersonProperties(Guid objectID)
    {
        ObjectId = objectID;
        TopColor = new TColorList();
        BottomColor = new TColorList();

        MinMaxAge = new TMaxCountProperty<(int Min, int Max)>(defaultValue: (-1, -1));
        Gender = new TMaxCountProperty<string>(string.Empty);
        PersonClass = new TMaxCountProperty<string>(string.Empty);

        WearsHat = new TMaxCountProperty<bool>(false);
        WearsMask = new TMaxCountProperty<bool>(false);
        WearsOpticals = new TMaxCountProperty<bool>(false);
        WearsBag = new TMaxCountProperty<bool>(false);

        HasBeard = new TMaxCountProperty<bool>(false);
    }


    /// <summary>
    /// Chains to the empty constructor first so every holder exists before parsing adds votes.
    /// </summary>
    public TPersonProperties(DataNode.Group objectNode, Guid objectID) : this(objectID)
    {
        ReadPersonProperties(objectNode);
    }



    /// <summary>
    /// Unique id of the tracked object / might become obsolet 
    /// </summary>
    public Guid ObjectId { get; set; }


    /// <summary>
    /// Channel of object occurance
    /// </summary>
    public required MediaChannelKey MediaChannel { get; set; }
    /// <summary>
    /// clothing info
    /// </summary>
    public TColorList TopColor { get; }

    /// <summary>
    /// clothing info
    /// </summary>
    public TColorList BottomColor { get; }


    /// <summary>
    /// approximate min- and max-age
    /// </summary>
    public TMaxCountProperty<(int Min, int Max)> MinMaxAge { get; }


    /// <summary>
    /// approximate age for database applications
    /// </summary>
    public int Age
    {
        get
        {
            var (min, max) = MinMaxAge.GetValue();
            // Midpoint of the winning range using integer division, e.g. (20, 35) gives 27.
            // Returns -1 when either bound is negative, which covers the default (-1, -1) and a
            // range read with only one bound.
            return (min >= 0 && max >= 0) ? ((min + max) / 2) : -1;
        }
    }
      
    /// <summary>
    /// person's gender
    /// </summary>
    public TMaxCountProperty<string> Gender { get; }

    public TMaxCountProperty<bool> WearsHat { get; }
    public TMaxCountProperty<bool> WearsMask { get; }
    public TMaxCountProperty<bool> WearsOpticals { get; }

    public TMaxCountProperty<bool> WearsBag { get;  }

    public TMaxCountProperty<bool> HasBeard{ get; }

    /// <summary>
    /// personclass - adult|youth|child
    /// </summary>
    public TMaxCountProperty<string> PersonClass { get; }

    private void ReadPersonProperties(DataNode.Group frame)
    {
        // A group whose Properties count is zero is not parsed, leaving every attribute without
        // observations.
        if (frame.Properties.Count == 0)
            return;
        ReadHumanProperties(frame);
        ReadHumanBody(frame);
    }

    private void ReadHumanBody(DataNode.Group frame)
    {
        ReadClothingNode(frame);            
    }

    /// <summary>
    /// Each reader checks its own path under the human property group, so a missing branch only
    /// leaves that attribute unvoted and does not stop the others.
    /// </summary>
    private void ReadHumanProperties(DataNode.Group? frame)
    {
        if (frame == null)
            return;
        ReadHumanPropertyGender(frame);
        ReadHumanPropertyPersonType(frame);          
        ReadHumanPropertyAge(frame);
        ReadHumanPropertyAccessories(frame);
        ReadHumanPropertyBeard(frame);
    }

    /// <summary>
    /// Adds one vote per attribute from the other record's current winner only, so its counts do
    /// not carry over: a record holding five votes for one gender still adds just one. Returns
    /// false without any change for null or a different ObjectId. Otherwise returns true when any
    /// winner changed or the channel differs.
    /// </summary>
    public bool Update(TPersonProperties props)
    {
        var changed=false;
        if (props == null) return false;

        if (props.ObjectId != this.ObjectId)
            return false;

        if (props.MinMaxAge.HasValue())
            changed |= this.MinMaxAge.Update(props.MinMaxAge.GetValue());
        if (props.Gender.HasValue())
            changed |= this.Gender.Update(props.Gender.GetValue());

        if (props.WearsHat.HasValue())
            changed |= this.WearsHat.Update(props.WearsHat.GetValue());
        if (props.WearsMask.HasValue())
            changed |= this.WearsMask.Update(props.WearsMask.GetValue());
        if (props.WearsOpticals.HasValue())
            changed |= this.WearsOpticals.Update(props.WearsOpticals.GetValue());
        if (props.WearsBag.HasValue())
            changed |= this.WearsBag.Update(props.WearsBag.GetValue());
        if (props.HasBeard.HasValue())
            changed |= this.HasBeard.Update(props.HasBeard.GetValue());

        // Colors are merged from the other list's best cluster rather than from its whole history.
        if (props.TopColor.HasValue())
            changed |= this.TopColor.Update(props.TopColor.GetBestColorCluster());

        if (props.BottomColor.HasValue())
            changed |= this.BottomColor.Update(props.BottomColor.GetBestColorCluster());

        if (props.PersonClass.HasValue())
            changed |= this.PersonClass.Update(props.PersonClass.GetValue());

        // MediaChannelKey is a record, so only a different identifier counts as a change, and the
        // newest record's channel replaces the current one.
        if (props.MediaChannel != this.MediaChannel)
        {
            this.MediaChannel = props.MediaChannel;
            changed = true;
        }

        return changed;
    }

    private void ReadHumanPropertyAge(DataNode.Group? frame)
    {
        if (frame is not DataNode.Group objectNode)
            return;
        if (objectNode.TryGet(NodeNames.humanproperty.NodeName, out DataNode.Group? humanProperties)
              && humanProperties.TryGet(NodeNames.age.NodeName, out DataNode.Group? ageNode))
        {
            // -1 marks a missing bound. A vote is cast when at least one bound is present, so (30,
            // -1) is stored as its own value, distinct from (30, 40).
            int min = -1, max = -1;

            if (ageNode.TryGet(NodeNames.min.NodeName, out DataNode.Int? minNode))
                min = minNode.Value;

            if (ageNode.TryGet(NodeNames.max.NodeName, out DataNode.Int? maxNode))
                max = maxNode.Value;

            if (min >= 0 || max >= 0)
                MinMaxAge.Update((Min:min,Max:max));

        }
    }

    private void ReadHumanPropertyBeard(DataNode.Group? frame)
    {
        if (frame is not DataNode.Group objectNode)
            return;
        // The beard flag is read from the facial hair group inside the human property group;
        // without either group no vote is cast.
        if (objectNode.TryGet(NodeNames.humanproperty.NodeName, out DataNode.Group? humanProperties)
              && humanProperties.TryGet(NodeNames.facialhair.NodeName, out DataNode.Group? facialHairNode))
        {

            if (facialHairNode!=null && facialHairNode!.TryGet(NodeNames.beard.NodeName, out DataNode.Bool? isBeardNode))
                HasBeard.Update(isBeardNode.Value);
        }
    }

    private void ReadHumanPropertyGender(DataNode.Group? frame)
    {
        if (frame is not DataNode.Group objectNode)
            return;
        // Lowercasing and trimming before the vote makes ' Male' and 'male' count as the same
        // value.
        if (objectNode.TryGet(NodeNames.humanproperty.NodeName, out DataNode.Group? humanProperties)
            && humanProperties.TryGet(NodeNames.gender.NodeName,out DataNode.String? genderNode))

                Gender.Update(genderNode.Value.ToLower().Trim());                  
                             
    }

    private void ReadHumanPropertyPersonType(DataNode.Group? frame)
    {
        // The type label is normalized the same way as gender and voted on as the person class.
        if (frame.TryGet(NodeNames.humanproperty.NodeName, out DataNode.Group? humanProperties)
          && humanProperties.TryGet(NodeNames.type.NodeName, out DataNode.String? typeNode))
        {            
            PersonClass.Update(typeNode.Value.ToLower().Trim());
        }       
    }

    private void ReadHumanPropertyAccessories(DataNode.Group? frame)
    {
        if (frame is not DataNode.Group objectNode)
            return;
        // Mask, opticals, hat and bag each vote from their own wear flag. An absent accessory
        // group leaves that flag unvoted; it does not vote false.
        if (objectNode.TryGet(NodeNames.humanproperty.NodeName, out DataNode.Group? humanProperties)
            && humanProperties.TryGet(NodeNames.accesory.NodeName, out DataNode.Group? accessoriesNode))
        {
            if (accessoriesNode.TryGet(NodeNames.mask.NodeName, out DataNode.Group? maskNode) && maskNode is not null
                  && maskNode.TryGet(NodeNames.wear.NodeName, out DataNode.Bool? maskOption))
            {
                WearsMask.Update(maskOption.Value);
            }

            if (accessoriesNode.TryGet(NodeNames.opticals.NodeName, out DataNode.Group? opticalsNode) && opticalsNode is not null
                && opticalsNode.TryGet(NodeNames.wear.NodeName, out DataNode.Bool? opticalsOption))
                WearsOpticals.Update(opticalsOption.Value);



            if (accessoriesNode.TryGet(NodeNames.hat.NodeName, out DataNode.Group? hatNode) && hatNode is not null
                && hatNode.TryGet(NodeNames.wear.NodeName, out DataNode.Bool? hatOption))
                WearsHat.Update(hatOption.Value);


            if (accessoriesNode.TryGet(NodeNames.bag.NodeName, out DataNode.Group? bagNode) && bagNode is not null
                 && bagNode.TryGet(NodeNames.wear.NodeName, out DataNode.Bool? bagOption))
                WearsBag.Update(bagOption.Value);
        }
    }

    private void ReadClothingNode(DataNode.Group? objectNode)
    {
        // The default color space is read from the object node itself, where TObjectList may have
        // copied the frame's value. A color entry's own color space overrides it.
        if (objectNode is not DataNode.Group humanProperties)
            return;

        if (humanProperties.TryGet(NodeNames.humanbody.NodeName, out DataNode.Group? humanBody))
        {
            string defaultColorspace = string.Empty;
            if (humanProperties.TryGet(NodeNames.colorSpace.NodeName, out DataNode.String? colorspaceNode))
                defaultColorspace = colorspaceNode.Value;

            if (humanBody!=null && humanBody.TryGet(NodeNames.top.NodeName, out DataNode.Group? top)
                && top.TryGet(NodeNames.color.NodeName, out DataNode.List? topColor))
            {

                // All group entries of one top color list are collected and passed to
                // TColorList.Update in a single call.
                List<TColorDescriptor> colors = new List<TColorDescriptor>();

                foreach (DataNode element in topColor.Elements)
                {
                    // Non-group entries in the color list are skipped.
                    if (element is not DataNode.Group topcolor)
                        continue;

                    string cspace = defaultColorspace;
                    if (topcolor.TryGet(NodeNames.colorSpace.NodeName, out DataNode.String? topcolorspace))
                        cspace = topcolorspace.Value;

                    TColorDescriptor cd = new TColorDescriptor(topcolor, cspace);
                    colors.Add(cd);
                }
                this.TopColor.Update(colors);

            }
            // The bottom branch mirrors the top branch, using the same color space fallback.
            if (humanBody!=null && humanBody.TryGet(NodeNames.bottom.NodeName, out DataNode.Group? bottom)
                && bottom.TryGet(NodeNames.color.NodeName, out DataNode.List? bottomColor))
            {

                List<TColorDescriptor> colors = new List<TColorDescriptor>();

                foreach (DataNode element in bottomColor.Elements)
                {

                    if (element is not DataNode.Group bottomcolor)
                        continue;
                    string cspace = defaultColorspace;
                    if (bottomcolor.TryGet(NodeNames.colorSpace.NodeName, out DataNode.String? bottomcolorspace))
                        cspace = bottomcolorspace.Value;

                    TColorDescriptor cd = new TColorDescriptor(bottomcolor, cspace);
                    colors.Add(cd);
                }
                this.BottomColor.Update(colors);
            }
        }
    } // ReadClothingNode
    
    /// <summary>
    /// Serializes the winning values into a new group, using the same node paths the readers parse.
    /// Attributes with no observations are left out, and only the best color cluster of each color
    /// list is written.
    /// </summary>
    public DataNode.Group GetBuffer()
    {
        var objectBuilder = DataNode.CreateGroup();


        var bodyBuilder = objectBuilder.GetGroup(NodeNames.humanbody.NodeName);
        var strongestTopColor = this.TopColor.GetBestColorCluster();
        if (strongestTopColor.Count > 0)
        {
            var topListBuilder = bodyBuilder.GetGroup(NodeNames.top.NodeName).GetList(NodeNames.color.NodeName);
            foreach (var color in strongestTopColor)
            {
                var colorBuilder = DataNode.CreateGroup();
                colorBuilder.Set(NodeNames.colorSpace.NodeName, color.ColorSpace);
                colorBuilder.Set(NodeNames.colorString.NodeName, color.ColorString);

                // Color coordinates go under the color value group with the literal keys x, y and
                // z.
                colorBuilder.GetGroup(NodeNames.colorValue.NodeName).Set("x", color.X).Set("y", color.Y).Set("z", color.Z);
                topListBuilder.Add(colorBuilder.Build());
            }
        }
        var strongestBottomColor = this.BottomColor.GetBestColorCluster();
        if (strongestBottomColor.Count > 0)
        {
            var bottomListBuilder = bodyBuilder.GetGroup(NodeNames.bottom.NodeName).GetList(NodeNames.color.NodeName);
            foreach (var color in strongestBottomColor)
            {
                var colorBuilder = DataNode.CreateGroup();
                colorBuilder.Set(NodeNames.colorSpace.NodeName, color.ColorSpace);
                colorBuilder.Set(NodeNames.colorString.NodeName, color.ColorString);

                colorBuilder.GetGroup(NodeNames.colorValue.NodeName).Set("x", color.X).Set("y", color.Y).Set("z", color.Z);
                bottomListBuilder.Add(colorBuilder.Build());
            }
        }

        #region "Human Properties"
        var humanpropBuilder = objectBuilder.GetGroup(NodeNames.humanproperty.NodeName);
        if (this.MinMaxAge.HasValue())
        {
            // The winning range is written unchanged, so a -1 bound is emitted when only one bound
            // was ever seen.
            var (min, max) = this.MinMaxAge.GetValue();
            humanpropBuilder.GetGroup(NodeNames.age.NodeName).Set(NodeNames.min.NodeName, min).Set(NodeNames.max.NodeName, max);
        }
        if (this.Gender.HasValue())
            humanpropBuilder.Set(NodeNames.gender.NodeName, this.Gender.GetValue());
        if (this.PersonClass.HasValue())
            humanpropBuilder.Set(NodeNames.type.NodeName, this.PersonClass.GetValue());

        if (this.HasBeard.HasValue())
            humanpropBuilder.GetGroup(NodeNames.facialhair.NodeName).Set(NodeNames.beard.NodeName, this.HasBeard.GetValue());

        // Each accessory group is written only when its flag has at least one vote.
        var accessoriesBuilder = humanpropBuilder.GetGroup(NodeNames.accesory.NodeName);
        if (this.WearsHat.HasValue())
            accessoriesBuilder.GetGroup(NodeNames.hat.NodeName).Set(NodeNames.wear.NodeName, this.WearsHat.GetValue());
        if (this.WearsOpticals.HasValue())
            accessoriesBuilder.GetGroup(NodeNames.opticals.NodeName).Set(NodeNames.wear.NodeName, this.WearsOpticals.GetValue());
        if (this.WearsMask.HasValue())
            accessoriesBuilder.GetGroup(NodeNames.mask.NodeName).Set(NodeNames.wear.NodeName, this.WearsMask.GetValue());
        if (this.WearsBag.HasValue())
            accessoriesBuilder.GetGroup(NodeNames.bag.NodeName).Set(NodeNames.wear.NodeName, this.WearsBag.GetValue());


        #endregion "Human Properties"

        return objectBuilder.Build();
    }
}
