/*
 * Describes a tree of named properties: container nodes hold child models keyed by name, and
 * primitive nodes are leaves that record a CLR type. Callers walk the tree with
 * PropertyModelVisitor through Accept, which calls back the visitor method that matches the node
 * kind. The base visitor recurses into every container child and does nothing at leaves, so
 * subclasses override VisitPrimitive or VisitContainer to act.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace MeldaTro.Gateway.Api.Util
{
    public class ContainerPropertyModel : IPropertyModel
    {
        public ContainerPropertyModel(string name)
        {
            Name = name;
            Properties = new Dictionary<string, IPropertyModel>();
        }

        public string Name { get; }
        public Dictionary<string, IPropertyModel> Properties { get; }

        IReadOnlyDictionary<string, IPropertyModel> IPropertyModel.Properties => Properties;

        public bool CanAcceptType(Type t) => false;

        /// <summary>
        /// Reading a name that is not present throws KeyNotFoundException; writing adds the entry
        /// or replaces an existing one.
        /// </summary>
        public IPropertyModel this[string propertyName] { get => Properties[propertyName]; set => Properties[propertyName] = value; }

        public void Accept(string propertyName, PropertyModelVisitor visitor)
        {
            visitor.VisitContainer(propertyName, this);
        }
    }

    public class PrimitivePropertyModel : IPropertyModel
    {
        public PrimitivePropertyModel(string name, Type propertyType)
        {
            Name = name;
            PropertyType = propertyType;
        }
        public string Name { get; }
        IReadOnlyDictionary<string, IPropertyModel> IPropertyModel.Properties => ImmutableDictionary<string, IPropertyModel>.Empty;

        public Type PropertyType { get; }


        /// <summary>
        /// A primitive accepts any type assignable to its own, so a model of type object accepts
        /// string. A container's CanAcceptType always returns false.
        /// </summary>
        public bool CanAcceptType(Type t) => t.IsAssignableTo(PropertyType);

        public static PrimitivePropertyModel From(Type type)
        {
            return new PrimitivePropertyModel(type.FullName, type);
        }

        public void Accept(string propertyName, PropertyModelVisitor visitor)
        {
            visitor.VisitPrimitive(propertyName, this);
        }
    }

    public class PropertyModelVisitor
    {
        public virtual void VisitContainer(string name, ContainerPropertyModel model)
        {
            // Each child is visited under its dictionary key, not its own Name, so the two can
            // differ.
            foreach ((string cname, IPropertyModel cmodel) in model.Properties)
            {
                cmodel.Accept(cname, this);
            }
        }

        public virtual void VisitPrimitive(string name, PrimitivePropertyModel model) { }
    }
}
