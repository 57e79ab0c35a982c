/*
 * Holds the tracked state of one detected object and moves it between data-node buffers and later
 * observations. The frame-based constructor parses an object group into id, box, class, speed,
 * status, contacts, track, and person or vehicle properties. Update then merges in another
 * observation with the same id: it smooths the probability, extends the track and keeps the
 * highest speed. Reading Buffer serializes the current state into a new group and empties the
 * pending track queue and contact list, so each track point and contact is emitted once. Track
 * points are gated by center distance here and by time spacing in TrackQueue.
 */
using Alvezo.Metadata.Constants;
using Alvezo.Metadata.Utilities.Interfaces;
using Microsoft.Extensions.Logging;
using static Alvezo.Metadata.Utilities.MetaDataUtilFunctions;
using static Alvezo.Metadata.Utilities.ObjectStatus;
using System.Diagnostics;

namespace Alvezo.Metadata.Utilities;

//---------------------------------------------------
// object properties
//---------------------------------------------------

public class TObjectProperties : IObjectProperties
{
    private ObjectTrackerConfig _trackerConfig = ObjectTrackerConfig.DefaultEmpty;
    /// <summary>
    /// Weight of a new sample in UpdateProbability; the constructor replaces it with the configured
    /// factor.
    /// </summary>
    public float ProbabilityFactor { get; set; } = 0.8f;
    private readonly FixedSizeQueue<TRect_f> _history;
    private readonly TrackQueue _objectTrack;
    /// <summary>
    /// Track read from an incoming frame, keyed by timestamp. It is separate from _objectTrack,
    /// which collects points from updates and is what CreateBuffer writes.
    /// </summary>
    private Dictionary<DateTimeOffset, TRect_f> _objectTrackDictionay = new Dictionary<DateTimeOffset, TRect_f>();
    private List<Guid> _contacts;
    private readonly Stopwatch _timeSinceLastUpdate = new Stopwatch();
    private ILogger _logger;
    private DateTimeOffset _createdTime;
    private DateTimeOffset _lastUpdated;
    private float _probability;
    private TRect_f _boundingBox;
    public string Image64 = string.Empty;
    /// <summary>
    /// Both time getters pass the value to WarnIfZero before returning it.
    /// </summary>
    public DateTimeOffset CreatedTime 
    {
        get
        {
            WarnIfZero(_createdTime, _logger);
            return _createdTime;
        }
        set { _createdTime = value; }
    }
    public DateTimeOffset LastUpdated
    {
        get
        {
            WarnIfZero(_lastUpdated, _logger);
            return _lastUpdated;
        }
        set
        {
            // Each assignment restarts the stopwatch, so it measures the time since LastUpdated
            // was last set.
            _timeSinceLastUpdate.Restart();
            _lastUpdated = value;
        }
    }

    public Guid ObjectId { get; set; }
    /// <summary>
    /// Reads the first four bytes of the Guid's byte form as a signed 32-bit integer, so the result
    /// can be negative and different ids can share it.
    /// </summary>
    public long OnvifId => BitConverter.ToInt32(ObjectId.ToByteArray(), 0);
    public string Type { get; set; }
    public float BestShotProbability { get; set; }

    private TObjectProperties(ObjectTrackerConfig config, ILogger logger)
    {
        ProbabilityFactor = config.ProbabilityUpdateFactor;
        // The configured threshold is the starting probability; it stays unless a positive class
        // probability is read or updates arrive.
        Probability = config.ProbabilityThreshold;
        _trackerConfig = config;
        _history = new FixedSizeQueue<TRect_f>(config.TrackHistoryDepth, logger);
        _objectTrack = new TrackQueue(config.TrackHistoryDepth, config.StatusSampleGranularity_ms, logger);
        _contacts = new List<Guid>();

        ObjectId = Guid.Empty;
        Type = string.Empty;
        MediaChannel = new MediaChannelKey(string.Empty);
        _boundingBox = new();
        _logger = logger;
    }

    public TObjectProperties(ObjectTrackerConfig config, ILogger logger, DateTimeOffset frameTime) : this(config, logger)
    {
        CreatedTime = frameTime;
        LastUpdated = frameTime;
    }

    public TObjectProperties(ObjectTrackerConfig config, MediaChannelKey mediaChannel, DataNode.Group objectNode, ILogger logger, DateTimeOffset frameTime) : this(config, logger, frameTime)
    {
        // MediaChannel must be set before ReadObjectProperties, which copies it into the person or
        // vehicle properties.
        MediaChannel = mediaChannel;
        // This box remains when the frame group has no properties, because ReadObjectProperties
        // then returns early.
        _boundingBox = new TRect_f(1, 1, 1, 1);
        ReadObjectProperties(objectNode);
    }

    public int UpdateCount { get; set; }
    public TrackPushState CurrentPushState { get; set; }
    public float Probability
    {
        get => _probability;
        set => _probability = value;
    }

    public float Direction { get; set; }
    public float SpeedMs { get; set; }
    public float CurrentSpeed { get; set; }
    public TRect_f BoundingBox
    {
        get => _boundingBox;
        set => _boundingBox = value;
    }
    public TPoint_f Center { get; set; }
    public List<Guid> Contacts => _contacts;
    public MediaChannelKey MediaChannel { get; set; }
    public IMetaDataProperties? AdditionalProperties { get; set; }
    public Dictionary<DateTimeOffset, TRect_f> ObjectTrackDictionary
    {
        get => _objectTrackDictionay;
        set => _objectTrackDictionay = value;
    }
    public MotionStatus MotionStatus { get; internal set; }
    /// <summary>
    /// Builds a new group on every read and clears the pending track and contacts, so a second read
    /// right after the first has neither.
    /// </summary>
    public DataNode.Group Buffer => CreateBuffer(0);
    public bool UpdateTrack(TRect_f boundingBox, DateTimeOffset frameTime)
    {
        bool trackEntered = false;
        // The first point is always taken. A later point needs its center more than
        // MinTrackDistance from the last queued center; centers (0,0) and (3,4), for example, are
        // 5 apart.
        if (_objectTrack.Items.Count <= 0)
        {
            _objectTrack.Enqueue(boundingBox, frameTime);
            trackEntered = true;
        }
        else
        {
            if(CalcEuklidianDistance2D(CalcCenter(_objectTrack.Items.Last().Value), CalcCenter(boundingBox)) > _trackerConfig.MinTrackDistance)
            {
                _objectTrack.Enqueue(boundingBox, frameTime);
                trackEntered = true;
            }
        }

        // The box is updated even when no track point is added. The result reports only the
        // distance test, since TrackQueue may still skip a point that comes too soon after the
        // previous one.
        BoundingBox = boundingBox;
        return trackEntered;
    }
   
    public bool Update(IObjectProperties? props, bool updatePostion)
    {
        // Counted before the id check, so calls for another object are counted too.
        UpdateCount++;
        bool change = false;
        if (ObjectId != props!.ObjectId)
        {
            // An observation of a different object changes nothing else.
            return false;
        }

        if (Type != props.Type)
        {
            Type = props.Type.ToLower().Trim();
            change = true;
        }

        if (updatePostion)
        {
            // The other observation's creation time becomes this object's last update time, and
            // the track point is stamped with it.
            LastUpdated = props.CreatedTime;
            if (!string.IsNullOrEmpty(Type) && props.Probability > 0)
            {
                UpdateProbability(props.Probability);
            }
            UpdateTrack(props.BoundingBox, LastUpdated);
            // Speed keeps the highest value seen, so it never decreases.
            SpeedMs = Math.Max(props.SpeedMs, SpeedMs);
        }

        change |= UpdateAdditionalProperties(props);

        return change;
    }

    private bool UpdateAdditionalProperties(IObjectProperties? props)
    {
        // Only TObjectProperties instances carry additional properties; other implementations
        // contribute nothing.
        if (props is not TObjectProperties logicProps)
        {
            return false;
        }

        if (logicProps.AdditionalProperties == null)
        {
            return false;
        }

        // With no properties of its own, this object takes over the other's properties, which
        // counts as a change.
        if (AdditionalProperties == null)
        {
            AdditionalProperties = logicProps.AdditionalProperties;
            return true;
        }

        // Merging happens only when both sides hold the kind of properties that matches this
        // object's type; any mismatch returns false.
        if (Type.Equals(NodeNames.human.NodeName, StringComparison.InvariantCultureIgnoreCase))
        {
            if (AdditionalProperties is TPersonProperties thisProps)
            {
                if(logicProps.AdditionalProperties is TPersonProperties otherProps)
                {
                    return thisProps.Update(otherProps);
                }
            }
        }
        else if (Type.Equals(NodeNames.vehicle.NodeName, StringComparison.InvariantCultureIgnoreCase))
        {
            if (AdditionalProperties is TVehicleProperties thisProps)
            {
                if (logicProps.AdditionalProperties is TVehicleProperties otherProps)
                {
                    return thisProps.Update (otherProps);
                }
            }
        }
        return false;
    }
    private float UpdateProbability(float value)
    {
        // Samples outside (0, 1] are ignored and the current value is returned.
        if (value <= 0 || value > 1)
        {
            return _probability;
        }
        // Exponential smoothing: with probability 0.5, factor 0.8 and sample 1.0, the result is
        // 0.5*0.2 + 0.8*1.0 = 0.9.
        _probability = _probability * (1 - ProbabilityFactor) + ProbabilityFactor * value;
        return _probability;
    }

    /// <summary>
    /// An object whose id stays Guid.Empty, such as one built from an empty frame, is not valid.
    /// </summary>
    public bool IsValidObject => !ObjectId.Equals(Guid.Empty);

    private Dictionary<DateTimeOffset, TRect_f> ReadObjectTrack(DataNode.Group frame)
    {
        Dictionary<DateTimeOffset, TRect_f> trackBuffer = new Dictionary<DateTimeOffset, TRect_f>();
        if (frame.Properties.Count > 0)
        {
            if (frame.TryGet<DataNode.Group>(NodeNames.objectnode.NodeName, out DataNode.Group? objectNode))
            {
                if (objectNode!.TryGet<DataNode.List>(NodeNames.objecttracknode.NodeName, out DataNode.List? trackNodes))
                {
                    foreach (var e in trackNodes!.Elements)
                    {
                        if (e is DataNode.Group track)
                        {
                            DateTimeOffset time = DateTimeOffset.MinValue;
                            var bounding = new TRect_f();
                            if (track.TryGet<DataNode.DateTimeOffset>(NodeNames.time.NodeName, out var timeNode))
                            {
                                time = timeNode!.Value;
                            }
                            if (track.TryGet<DataNode.Group>(NodeNames.bounding.NodeName, out var bNode))
                            {
                                float left = 0;
                                float top = 0;
                                float right = 0;
                                float bottom = 0;

                                var isOnvifMetaDataSource = false;
                                // Boxes carrying the ONVIF rect flag are converted by
                                // TRect_f.FromOnvifRect; otherwise the four values are taken as
                                // left, top, right and bottom. CreateBuffer writes track boxes
                                // without the flag, so they read back unconverted.
                                if (bNode!.TryGet(NodeNames.onvifrectformat.NodeName, out DataNode.Bool? onvifRectFormatNode))
                                {
                                    isOnvifMetaDataSource = onvifRectFormatNode!.Value;
                                }
                                if (bNode.TryGet(NodeNames.x0.NodeName, out DataNode.Float? x0))
                                {
                                    left = x0!.Value;
                                }
                                if (bNode.TryGet(NodeNames.y0.NodeName, out DataNode.Float? y0))
                                {
                                    top = y0!.Value;
                                }
                                if (bNode.TryGet(NodeNames.x1.NodeName, out DataNode.Float? x1))
                                {
                                    right = x1!.Value;
                                }
                                if (bNode.TryGet(NodeNames.y1.NodeName, out DataNode.Float? y1))
                                {
                                    bottom = y1!.Value;
                                }
                                if(isOnvifMetaDataSource)
                                {
                                    bounding = TRect_f.FromOnvifRect(left, top, right, bottom);
                                }
                                else
                                {
                                    bounding = new TRect_f(left, top, right, bottom);
                                }
                            }
                            // Points without a timestamp, or with a width or height of zero or
                            // less, are dropped; a repeated timestamp keeps the later box.
                            if (time != DateTimeOffset.MinValue && bounding.Width > 0 && bounding.Height > 0)
                            {
                                trackBuffer[time] = bounding;
                            }
                        }
                    }
                }
            }
        }
        return trackBuffer;
    }

    private void ReadObjectProperties(DataNode.Group frame)
    {
        if (frame.Properties.Count == 0)
        {
            return;
        }

        // ObjectId is read first because the person and vehicle properties below are built with
        // it.
        ObjectId = ObjectDataNode.ReadID(frame);
        _boundingBox = ObjectDataNode.ReadBoundingBox(frame);
        Type = ObjectDataNode.ReadClassNode(frame, out var probability);
        // A probability of zero or less keeps the configured threshold.
        if (probability > 0)
        {
            Probability = probability;
        }
        SpeedMs = ObjectDataNode.ReadSpeedMs(frame);
        ObjectDataNode.ReadStatusProperties(frame, out var pushState, out var motionState, out var direction);
        CurrentPushState = pushState;
        MotionStatus = motionState;
        Direction = direction;
        _contacts = ObjectDataNode.ReadContacts(frame);
        ObjectTrackDictionary = ReadObjectTrack(frame);
        // Person data takes precedence over vehicle data and overrides the parsed type; the
        // vehicle check receives the parsed type as input.
        if (ObjectDataNode.HasPersonProperties(frame))
        {
            Type = NodeNames.human.NodeName;
            AdditionalProperties = new TPersonProperties(frame, ObjectId) { MediaChannel = MediaChannel };
        }
        else if (ObjectDataNode.HasVehicleProperties(frame, Type))
        {
            Type = NodeNames.vehicle.NodeName;
            AdditionalProperties = new TVehicleProperties(frame, ObjectId){ MediaChannel = MediaChannel };
        }
    }

    public void AddContact(Guid contactObjectID)
    {
        // Duplicates are ignored, so each contact appears once until CreateBuffer clears the list.
        if (!_contacts.Contains(contactObjectID))
        {
            _contacts.Add(contactObjectID);
        }
    }

    private DataNode.Group CreateBuffer(int mode = 0)
    {
        DataNode.IGroupBuilder frame = DataNode.CreateGroup();
        DataNode.IGroupBuilder objectNodeBuilder = frame.GetGroup(NodeNames.objectnode.NodeName);
        DataNode.IGroupBuilder frameTime = frame.GetGroup(NodeNames.time.NodeName);
        // The frame time written is LastUpdated, which passes through WarnIfZero.
        frameTime.Set(NodeNames.local.NodeName, LastUpdated);
        objectNodeBuilder.Set(NodeNames.id.NodeName, ObjectId);
        objectNodeBuilder.Set(NodeNames.status.NodeName, (int)MotionStatus);
        objectNodeBuilder.Set(NodeNames.pushstate.NodeName, CurrentPushState.ToString());
        DataNode.IGroupBuilder classNodeBuilder = frame.GetGroup(NodeNames.classnode.NodeName);
        DataNode.IListBuilder labelList = classNodeBuilder.GetList(NodeNames.labels.NodeName);
        if (labelList != null)
        {
            DataNode.IGroupBuilder classBuilder = DataNode.CreateGroup();
            classBuilder.Set(NodeNames.type.NodeName, Type)
                .Set(NodeNames.likelihood.NodeName, BestShotProbability);
            labelList.Add(classBuilder.Build());
        }
        if (MotionStatus == MotionStatus.Moving)
        {
            objectNodeBuilder.Set(NodeNames.direction.NodeName, Direction); 
        }

        DataNode.IGroupBuilder speedNodeBuilder = frame.GetGroup(NodeNames.speed.NodeName);
        speedNodeBuilder.Set(NodeNames.m_s.NodeName, SpeedMs);
        DataNode.IGroupBuilder imagePosBuilder = frame.GetGroup(NodeNames.imagepos.NodeName);
        DataNode.IGroupBuilder boundingBuilder = imagePosBuilder.GetGroup(NodeNames.bounding.NodeName);
        boundingBuilder.Set(NodeNames.onvifrectformat.NodeName, false)
            .Set(NodeNames.x0.NodeName, BoundingBox.Left)
            .Set(NodeNames.y0.NodeName, BoundingBox.Top)
            .Set(NodeNames.x1.NodeName, BoundingBox.Right)
            .Set(NodeNames.y1.NodeName, BoundingBox.Bottom);
        DataNode.IGroupBuilder centerBuilder = imagePosBuilder.GetGroup(NodeNames.center.NodeName);
            centerBuilder.Set("x", Center.X)
                         .Set("y", Center.Y);
        // Every queued track point is written with its timestamp and box. The queue is then
        // emptied, so the next buffer carries only newer points.
        if (_objectTrack.Items.Count > 0)
        {
            DataNode.IListBuilder trackList = objectNodeBuilder.GetList(NodeNames.objecttracknode.NodeName);
            foreach (var track in _objectTrack.Items)
            {
                DataNode.IGroupBuilder trackFrame = DataNode.CreateGroup();
                trackFrame.Set(NodeNames.time.NodeName, track.TimeStamp);
                DataNode.IGroupBuilder trackBoundingBuilder = trackFrame.GetGroup(NodeNames.bounding.NodeName);
                trackBoundingBuilder.Set(NodeNames.x0.NodeName, track.Value.Left)
                    .Set(NodeNames.y0.NodeName, track.Value.Top)
                    .Set(NodeNames.x1.NodeName, track.Value.Right)
                    .Set(NodeNames.y1.NodeName, track.Value.Bottom);
                trackList.Add(trackFrame.Build());
            }
            _objectTrack.Clear();
        }

        if(AdditionalProperties != null)
        {
            // Person or vehicle properties supply their own group, which is merged into the top
            // level.
            frame.Merge(AdditionalProperties.GetBuffer());
        }

        DataNode.IListBuilder contactListNode = frame.GetList(NodeNames.contacts.NodeName);
        if (contactListNode != null)
        {
            foreach (Guid item in _contacts)
            {
                DataNode.IGroupBuilder contactNode = DataNode.CreateGroup().GetGroup(NodeNames.contact.NodeName);
                contactNode.Set(NodeNames.id.NodeName, item);
                contactListNode.Add(contactNode.Build());
            }
            // Contacts are emitted once and then forgotten.
            _contacts.Clear();
        }

        return frame.Build();
    }
}
