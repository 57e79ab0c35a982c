using Alvezo.Metadata;
using Alvezo.Metadata.Constants;

namespace MeldaTro.Gateway
{
    /// <summary>
    /// Buffers images and metadata frames so each image leaving Poll is paired with metadata no
    /// newer than its own timestamp.
    /// </summary>
    public sealed class SynchronizationBuffer : IDisposable
	{
		/// <summary>
		/// Above this many queued images, Poll releases the oldest ones whatever their age.
		/// </summary>
		private const int MaxCachedImagesCount = 1200;

		/// <summary>
		/// Once this many metadata frames have been dropped since the last Poll, IsSale reports
		/// true.
		/// </summary>
		private const uint DroppedMetadataThreshold = 200;

		private readonly Queue<CachedImage> _imageQueue;
		private readonly SortedList<DateTimeOffset, List<DataNode>> _metadataFrames;

		/// <summary>
		/// When true the queue will return all images in the queue with the same metadata even if the metadata is too old.
		/// This flag is set when an image is pushed whose timestamp is not newer than the last queued image
		/// </summary>
		private volatile bool _flushQueue;

		private uint _droppedMetadataCountSincePoll;
        private readonly List<DataNode> _objectsCache;
        private DateTimeOffset _objectsCacheTimestamp;

        public SynchronizationBuffer(TimeSpan maxRetentionTime, TimeSpan metadataTtl)
		{
			MetadataTtl = metadataTtl;
			MaxRetentionTime = maxRetentionTime;
			_imageQueue = new Queue<CachedImage>();
			_metadataFrames = new SortedList<DateTimeOffset, List<DataNode>>();
            _objectsCache = new List<DataNode>();
			_objectsCacheTimestamp = DateTimeOffset.MinValue;
        }

		public TimeSpan MetadataTtl
		{
			get;
			set;
		}

		public TimeSpan MaxRetentionTime
		{
			get;
			set;
		}

		public bool IsSale
		{
			get { return _droppedMetadataCountSincePoll >= DroppedMetadataThreshold; }
		}

		public void PushImage(CachedImage image)
		{
			lock (_imageQueue)
			{
				// A timestamp equal to or older than the newest queued image means the order
				// broke, so the next Poll releases the whole queue.
				if (_imageQueue.Count > 0 && _imageQueue.Last().Timestamp >= image.Timestamp)
				{
					_flushQueue = true;
				}
				_imageQueue.Enqueue(image);
			}
		}

		public void PushMetadata(DataNode.Group metadataFrame)
		{
			// Frames without a local time node or an objects list are ignored without counting as
			// dropped.
			if (!metadataFrame.TryGet<DataNode.Group>(NodeNames.time.NodeName, out var timeGroup))
			{
				return;
			}
			if (!timeGroup.TryGet<DataNode.DateTimeOffset>(NodeNames.local.NodeName, out var timeNode))
			{
				return;
			}
			if (!metadataFrame.TryGet<DataNode.List>(NodeNames.objects.NodeName, out var objectsGroup))
			{
				return;
			}
			var objs = objectsGroup.Elements.ToList();
			var timestamp = timeNode.Value;
			lock (_metadataFrames)
			{
				// Frames with the same timestamp are merged into one entry rather than replacing
				// it.
				if(!_metadataFrames.TryAdd(timestamp, objs))
				{
					if(!_metadataFrames.TryGetValue(timestamp, out var existing))
					{
						return;
					}
					existing.AddRange(objs);
				}

				var lastKey = _metadataFrames.Keys.Last(); 
				// Keeps the time span between oldest and newest frame within MetadataTtl; for
				// example, with a TTL of 2 s and frames at 0 s, 1 s and 3 s, the frame at 0 s is
				// dropped.
				while(_metadataFrames.Count > 0 && lastKey - _metadataFrames.Keys[0] > MetadataTtl)
				{
					Interlocked.Increment(ref _droppedMetadataCountSincePoll);
					_metadataFrames.RemoveAt(0);
				}
			}
		}

		/// <summary>
		/// Returns images ready to release, each paired with the shared objects cache or, for images
		/// released ahead of the last one, a copy of it; the shared list is reused by later calls,
		/// so callers read it before polling again.
		/// </summary>
		public List<(CachedImage? Image, List<DataNode>? MetadataFrame)> Poll()
		{
			Interlocked.Exchange(ref _droppedMetadataCountSincePoll, 0);
			lock (_objectsCache)
			{
				var returnValue = new List<(CachedImage? Image, List<DataNode>? MetadataFrame)>();
				CachedImage image;
				
				lock (_imageQueue)
				{
					if (_imageQueue.Count == 0)
					{
						return returnValue;
					}

					if (_flushQueue)
					{
						_flushQueue = false;
						while (_imageQueue.TryDequeue(out image!))
						{
							returnValue.Add((image, _objectsCache));
						}
						return returnValue;
					}

					var lastTimestamp = _imageQueue.Last().Timestamp;
					image = _imageQueue.Peek();
					DateTimeOffset imageTimestamp = image.Timestamp;
					// Images are held back until the queue spans at least MaxRetentionTime or
					// holds more than five images, giving metadata time to arrive.
					if (lastTimestamp - imageTimestamp < MaxRetentionTime && _imageQueue.Count <= 5)
					{
						return returnValue;
					}

					_imageQueue.Dequeue();
					// Images beyond the retention window or the size cap are released with the
					// current cache, without a metadata match of their own.
					while (_imageQueue.Count > MaxCachedImagesCount
						|| (_imageQueue.Count > 0 && lastTimestamp - image.Timestamp > MaxRetentionTime))
					{
						returnValue.Add((image, new List<DataNode>(_objectsCache)));
						image = _imageQueue.Dequeue();
					}
				}

				lock (_metadataFrames)
                {
                    // Cached objects older than MetadataTtl relative to this image are discarded
                    // instead of being reused.
                    if (image!.Timestamp - _objectsCacheTimestamp > MetadataTtl)
                    {
                        _objectsCache.Clear();
					}
					int mdSize = _metadataFrames.Count;
					if (mdSize <= 0)
					{
                        returnValue.Add((image, _objectsCache));
                        return returnValue;
                    }
                    
					// When the oldest frame is newer than the image, the image reuses the previous
					// objects instead of waiting.
					if (_metadataFrames.Keys[0] <= image.Timestamp)
					{
						_objectsCacheTimestamp = image.Timestamp;
                        _objectsCache.Clear();
					}
					else
					{
                        returnValue.Add((image, _objectsCache));
                        return returnValue;
                    }

					while(_metadataFrames.Count > 0 && _metadataFrames.Keys[0] <= image.Timestamp)
					{
                        var mdFrame = _metadataFrames.Keys[0];
                        var mdFrameElements = _metadataFrames.Values[0];

						// Frames older than the image by more than MetadataTtl are dropped; an
						// empty frame clears the cache, meaning no objects at that time.
						if (image.Timestamp - mdFrame > MetadataTtl)
						{
							_metadataFrames.RemoveAt(0);
						} else
						{
                            if (mdFrameElements.Count == 0)
                            {
                                _objectsCache.Clear();
                            } else
							{
                                _objectsCache.AddRange(mdFrameElements);
                            }
                            _metadataFrames.RemoveAt(0);
                        }
                    }
                    returnValue.Add((image, _objectsCache));
                }
				
				return returnValue;
        }
		}

		public void Dispose()
		{
            _imageQueue.Clear();
            _metadataFrames.Clear();
        }
	}
}
