namespace ELVATIA.Data
{
    /// <summary>
    /// the value of a EKT_VECTOR2 kernel
    /// </summary>
    public struct Vector2d
    {
        /// <summary>
        /// A mutable struct, so it is copied on assignment and boxing. Changing a field of a copy
        /// leaves the kernel's value alone.
        /// </summary>
        public double x;
        public double y;

        public Vector2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// the value of a EKT_VECTOR3 kernel
    /// </summary>
    public struct Vector3d
    {
        public double x;
        public double y;
        public double z;

        public Vector3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    /// <summary>
    /// the value of a EKT_VECTOR4 kernel
    /// </summary>
    public struct Vector4d
    {
        public double x;
        public double y;
        public double z;
        /// <summary>
        /// The fourth component is named m, and it is written and read last.
        /// </summary>
        public double m;

        public Vector4d(double x, double y, double z, double m)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.m = m;
        }
    }
}
