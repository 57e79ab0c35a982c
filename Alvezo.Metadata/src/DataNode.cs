using System.Diagnostics.CodeAnalysis;
using MemoryPack;

namespace Alvezo.Metadata;

/// <summary>
/// A metadata tree: groups of named children, lists, and typed leaves. A group is its own builder,
/// so Build() hands back the same (still mutable) object.
/// </summary>
[MemoryPackable]
[MemoryPackUnion(0, typeof(Group))]
[MemoryPackUnion(1, typeof(List))]
[MemoryPackUnion(2, typeof(Bool))]
[MemoryPackUnion(3, typeof(Int))]
[MemoryPackUnion(4, typeof(Float))]
[MemoryPackUnion(5, typeof(String))]
[MemoryPackUnion(6, typeof(Uuid))]
[MemoryPackUnion(7, typeof(DateTime))]
[MemoryPackUnion(8, typeof(DateTimeOffset))]
[MemoryPackUnion(9, typeof(TimeSpan))]
[MemoryPackUnion(10, typeof(Buffer))]
public abstract partial record DataNode
{
    public static IGroupBuilder CreateGroup() => new Group();

    public static IListBuilder CreateList() => new List();

    public static implicit operator DataNode(bool value) => new Bool(value);
    public static implicit operator DataNode(int value) => new Int(value);
    public static implicit operator DataNode(float value) => new Float(value);
    public static implicit operator DataNode(string value) => new String(value);
    public static implicit operator DataNode(Guid value) => new Uuid(value);
    public static implicit operator DataNode(System.DateTime value) => new DateTime(value);
    public static implicit operator DataNode(System.DateTimeOffset value) => new DateTimeOffset(value);
    public static implicit operator DataNode(System.TimeSpan value) => new TimeSpan(value);
    public static implicit operator DataNode(byte[] value) => new Buffer(value);
    public static implicit operator DataNode(ArraySegment<byte> value) => new Buffer(value);

    public interface IGroupBuilder
    {
        IGroupBuilder Set(string key, DataNode value);
        IGroupBuilder Remove(string key);
        IGroupBuilder Merge(Group other);
        /// <summary>Returns the group under key, creating it (in place of any other node) when missing.</summary>
        IGroupBuilder GetGroup(string key);
        /// <summary>Returns the list under key, creating it (in place of any other node) when missing.</summary>
        IListBuilder GetList(string key);
        Group Build();
    }

    public interface IListBuilder
    {
        IListBuilder Add(DataNode value);
        /// <summary>Appends a new empty group and returns it.</summary>
        IGroupBuilder AddGroup();
        DataNode? Find(Func<DataNode, bool> predicate);
        List Build();
    }

    [MemoryPackable]
    public sealed partial record Group : DataNode, IGroupBuilder
    {
        public Dictionary<string, DataNode> Properties { get; }

        public Group() : this(new Dictionary<string, DataNode>()) { }

        public Group(int capacity) : this(new Dictionary<string, DataNode>(capacity)) { }

        [MemoryPackConstructor]
        private Group(Dictionary<string, DataNode> properties) => Properties = properties;

        public DataNode this[string key]
        {
            get => Properties[key];
            set => Properties[key] = value;
        }

        public bool TryGetValue(string key, [NotNullWhen(true)] out DataNode? value) => Properties.TryGetValue(key, out value);

        /// <summary>True only when the key holds a node of type T.</summary>
        public bool TryGet<T>(string key, [NotNullWhen(true)] out T? value) where T : DataNode
        {
            value = Properties.TryGetValue(key, out var node) ? node as T : null;
            return value is not null;
        }

        /// <summary>Sets the key, replacing any node already there.</summary>
        public void Add(string key, DataNode value) => Properties[key] = value;

        public IGroupBuilder Modify() => this;

        public IGroupBuilder Set(string key, DataNode value)
        {
            Properties[key] = value;
            return this;
        }

        public IGroupBuilder Remove(string key)
        {
            Properties.Remove(key);
            return this;
        }

        /// <summary>Copies other's children in; groups present on both sides are merged recursively, anything else is replaced.</summary>
        public IGroupBuilder Merge(Group other)
        {
            foreach (var (key, value) in other.Properties)
            {
                if (value is Group incoming && Properties.TryGetValue(key, out var existing) && existing is Group own && !ReferenceEquals(own, incoming))
                    own.Merge(incoming);
                else
                    Properties[key] = value;
            }
            return this;
        }

        public IGroupBuilder GetGroup(string key)
        {
            if (!TryGet<Group>(key, out var group))
                Properties[key] = group = new Group();
            return group;
        }

        public IListBuilder GetList(string key)
        {
            if (!TryGet<List>(key, out var list))
                Properties[key] = list = new List();
            return list;
        }

        public Group Build() => this;
    }

    [MemoryPackable]
    public sealed partial record List : DataNode, IListBuilder
    {
        public System.Collections.Generic.List<DataNode> Elements { get; }

        public List() : this(new System.Collections.Generic.List<DataNode>()) { }

        public List(int capacity) : this(new System.Collections.Generic.List<DataNode>(capacity)) { }

        [MemoryPackConstructor]
        private List(System.Collections.Generic.List<DataNode> elements) => Elements = elements;

        public IListBuilder Add(DataNode value)
        {
            Elements.Add(value);
            return this;
        }

        public IGroupBuilder AddGroup()
        {
            var group = new Group();
            Elements.Add(group);
            return group;
        }

        public DataNode? Find(Func<DataNode, bool> predicate) => Elements.Find(e => predicate(e));

        public List Build() => this;
    }

    [MemoryPackable] public sealed partial record Bool(bool Value) : DataNode;
    [MemoryPackable] public sealed partial record Int(int Value) : DataNode;
    [MemoryPackable] public sealed partial record Float(float Value) : DataNode;
    [MemoryPackable] public sealed partial record String(string Value) : DataNode;
    [MemoryPackable] public sealed partial record Uuid(Guid Value) : DataNode;
    [MemoryPackable] public sealed partial record DateTime(System.DateTime Value) : DataNode;
    [MemoryPackable] public sealed partial record DateTimeOffset(System.DateTimeOffset Value) : DataNode;
    [MemoryPackable] public sealed partial record TimeSpan(System.TimeSpan Value) : DataNode;
    [MemoryPackable] public sealed partial record Buffer(ArraySegment<byte> Value) : DataNode;
}
