/*
 * Accumulates a tracked vehicle's type, brand-and-model pair and colors across frames as vote
 * counts, in the same way as the person record. Parsing reads the vehicle group of an object node.
 * GetBuffer writes the winning values back under the same node names. Update merges another record
 * with the same ObjectId by casting one vote with each winner that record has observed, and takes
 * over its channel when it differs.
 */
using Alvezo.Metadata.Constants;
using Alvezo.Metadata.Utilities.Interfaces;
using System;
using System.Collections.Generic;

namespace Alvezo.Metadata.Utilities;

public class TVehicleProperties : IMetaDataProperties<TVehicleProperties>
{
    /// <summary>
    /// Unique id of the tracked object / might becmoe obsolet 
    /// </summary>
    public Guid ObjectId { get; set; }

    /// <summary>
    /// Channel of object occurance
    /// </summary>
    public required MediaChannelKey MediaChannel { get; set; }

    public TColorList Colors { get; }


    /// <summary>
    /// Brand/Model
    /// </summary>
    public TMaxCountProperty<(string Brand, string Model)> BrandAndModel { get; }

    /// <summary>
    /// Vehicle type
    /// </summary>
    public TMaxCountProperty<string> Type { get; }

    /// <summary>
    /// Starts with no observations, and empty strings are the defaults. MediaChannel is required,
    /// so callers must set it in an object initializer.
    /// </summary>
    public TVehicleProperties(Guid objectID)
    {
        ObjectId=objectID;       
        Colors = new TColorList();
        BrandAndModel = new TMaxCountProperty<(string Brand, string Model)>(defaultValue: (string.Empty,string.Empty));
        Type = new TMaxCountProperty<string>(defaultValue:string.Empty);
    }
    
    public TVehicleProperties(DataNode.Group objectNode, Guid objectID) :this(objectID)
    {
        ReadVehicleProperties(objectNode);
    }

    private void ReadVehicleProperties(DataNode.Group objectNode)
    {
        if (objectNode is not DataNode.Group vehicle)
            return;
        // Without a vehicle group no attribute is voted on, not even colors stored directly on the
        // object node.
        if (vehicle.TryGet(NodeNames.vehicle.NodeName, out DataNode.Group? vehicleProperties))
        {
            if (vehicleProperties.TryGet(NodeNames.type.NodeName,out DataNode.Group? vehicleType)
              &&vehicleType.TryGet(NodeNames.label.NodeName,out DataNode.String? vehicleTypeString))
            {

                // The type label is lowercased and trimmed so differently cased reports count as
                // one value.
                Type.Update(vehicleTypeString.Value.ToLower().Trim());
            }

            // Brand and model vote together as one pair, so ('a', 'b') and ('a', '') are different
            // values. A pair is recorded when at least one label is non-empty.
            String brand = String.Empty;
            String model = String.Empty;

            if (vehicleProperties.TryGet(NodeNames.brand.NodeName, out DataNode.Group? vehicleBrand)
                && vehicleBrand.TryGet(NodeNames.label.NodeName, out DataNode.String? valueString))
            {

                brand = valueString.Value.ToLower().Trim();
            }
            if (vehicleProperties.TryGet(NodeNames.model.NodeName, out DataNode.Group? vehicleModel)
              && vehicleModel.TryGet(NodeNames.label.NodeName, out DataNode.String? modelString))
            {

                model = modelString.Value.ToLower().Trim();
            }
            if (brand != string.Empty || model!=string.Empty)
            {

                BrandAndModel.Update((brand, model));
            }

            // The color list is taken from the vehicle group first and, if that has none, from the
            // object node. The default color space always comes from the object node, and an
            // entry's own color space overrides it.
            if (vehicleProperties!.TryGet(NodeNames.color.NodeName, out DataNode.List? vehicleColor) ||
            objectNode.TryGet(NodeNames.color.NodeName, out vehicleColor)
            )
            {

                string defaultColorspace = string.Empty;
                if (objectNode.TryGet(NodeNames.colorSpace.NodeName, out DataNode.String? colorspaceNode))
                    defaultColorspace = colorspaceNode.Value;
                List<TColorDescriptor> colors = new List<TColorDescriptor>();

                foreach (DataNode element in vehicleColor.Elements)
                {
                    if (element is not DataNode.Group vehicleColorNode)
                        continue;

                    string cspace = defaultColorspace;
                    if (vehicleColorNode.TryGet(NodeNames.colorSpace.NodeName, out DataNode.String? topcolorspace))
                        cspace = topcolorspace.Value;

                    TColorDescriptor cd = new TColorDescriptor(vehicleColorNode, cspace);
                    colors.Add(cd);
                }
                // All group entries of the list go to TColorList.Update in one call; non-group
                // entries were skipped.
                this.Colors.Update(colors);

            }
        }
    }


    /// <summary>
    /// Writes only attributes that have observations, plus the best color cluster, into a new
    /// vehicle group.
    /// </summary>
    public DataNode.Group GetBuffer()
    {
        var objectBuilder = DataNode.CreateGroup();
        var vehicleBuilder = objectBuilder.GetGroup(NodeNames.vehicle.NodeName);

        if (this.Type.HasValue())
            vehicleBuilder.GetGroup(NodeNames.type.NodeName).Set(NodeNames.label.NodeName, this.Type.GetValue());
        if (this.BrandAndModel.HasValue())
        {
            var (brand, model) = this.BrandAndModel.GetValue();
            // Brand and model are written as a pair even when one side is empty, so the output may
            // hold an empty label.
            vehicleBuilder.GetGroup(NodeNames.brand.NodeName).Set(NodeNames.label.NodeName, brand);
            vehicleBuilder.GetGroup(NodeNames.model.NodeName).Set(NodeNames.label.NodeName, model);
        }

        var strongestTopColor = this.Colors.GetBestColorCluster();
        if (strongestTopColor.Count > 0)
        {
            var colorListBuilder = vehicleBuilder.GetList(NodeNames.color.NodeName);
            foreach (var color in strongestTopColor)
            {
                var colorBuilder = DataNode.CreateGroup();
                colorBuilder.Set(NodeNames.colorSpace.NodeName, color.ColorSpace);
                colorBuilder.Set(NodeNames.colorString.NodeName, color.ColorString);

                colorBuilder.GetGroup(NodeNames.colorValue.NodeName).Set("x", color.X).Set("y", color.Y).Set("z", color.Z);
                colorListBuilder.Add(colorBuilder.Build());
            }
        }

        return objectBuilder.Build();
    }

    public bool Update(TVehicleProperties props)
    {
        var changed = false;
        if (props == null) return false;

        // Null or a different ObjectId returns false and leaves this record unchanged.
        if (props.ObjectId != this.ObjectId)
            return false;

        // Records compare by value, so only a different identifier replaces the channel and marks
        // the record changed.
        if (props.MediaChannel != this.MediaChannel)
        {
            this.MediaChannel = props.MediaChannel;
            changed = true;
        }
        if (props.BrandAndModel.HasValue())
            changed |= this.BrandAndModel.Update(props.BrandAndModel.GetValue());
        if (props.Type.HasValue())
            changed |= this.Type.Update(props.Type.GetValue());
        // Only the other list's best cluster is merged, not its full color history.
        if (props.Colors.HasValue())
            changed |= this.Colors.Update(props.Colors.GetBestColorCluster());                   

        return changed;
    }
}
