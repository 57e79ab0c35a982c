/*
 * Holds pan, tilt and zoom speeds copied from a PTZSpeed, lets each axis be changed within -1 to
 * 1, and builds a new PTZSpeed that keeps the original coordinate spaces.
 */
namespace MeldaTro.Lib.Onvif
{
    public struct PtzState
    {
        public float x;
        public float y;
        public float z;
        /// <summary>
        /// The space strings stay as the constructor received them, so GetPtzSpeed writes them back
        /// unchanged.
        /// </summary>
        private readonly string _ptSpace;
        private readonly string _zoomSpace;

        public PtzState(ServiceReference1.PTZSpeed speed)
        {
            x = speed.PanTilt.x;
            y = speed.PanTilt.y;
            z = speed.Zoom.x;
            _ptSpace = speed.PanTilt.space;
            _zoomSpace = speed.Zoom.space;
        }

        /// <summary>
        /// Each setter changes this struct and returns a copy of it, so in s.Pan(a).Tilt(b) only
        /// Pan changes s; keep the returned value.
        /// </summary>
        public PtzState Pan(float speed)
        {
            Guard(speed);
            x = speed;
            return this;
        }

        public PtzState Tilt(float speed)
        {
            Guard(speed);
            y = speed;
            return this;
        }

        public PtzState Zoom(float speed)
        {
            Guard(speed);
            z = speed;
            return this;
        }

        public ServiceReference1.PTZSpeed GetPtzSpeed()
        {
            return new ServiceReference1.PTZSpeed
            {
                PanTilt = new ServiceReference1.Vector2D
                {
                    space = _ptSpace,
                    x = x,
                    y = y
                },
                Zoom = new ServiceReference1.Vector1D
                {
                    space = _zoomSpace,
                    x = z
                }
            };
        }

        public float Sum()
        {
            // Signs are dropped before adding, so (0.5, -0.5, 0) gives 1.
            return System.Math.Abs(x) + System.Math.Abs(y) + System.Math.Abs(z);
        }

        public override string ToString()
        {
            return $"(P{x}, T{y}; Z{z})";
        }

        private void Guard(float speed)
        {
            // The bounds are inclusive, so exactly 1 or -1 is accepted.
            if (speed > 1f || speed < -1f)
                throw new System.ArgumentException("PTZ speeds must be {-1..1}.");
        }
    }
}
