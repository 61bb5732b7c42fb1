using System;
using System.Linq;

namespace EV3Programs.Representation
{
    /// <summary>
    /// Plain data holders; nothing here clamps values, so producers and consumers must keep the
    /// ranges in the comments.
    /// </summary>
    public struct MotorOn : ISerializedObject
    {
        // Range: -100..100
        public float power;

        public MotorOn(float power)
        {
            this.power = power;
        }
    }

    public struct MotorOff : ISerializedObject
    {
        public bool brake;

        public MotorOff(bool brake)
        {
            this.brake = brake;
        }
    }

    public struct DualMotorOn : ISerializedObject
    {
        // Range: -100..100
        public float power_left;
        // Range: -100..100
        public float power_right;

        public DualMotorOn(float power_left, float power_right)
        {
            this.power_left = power_left;
            this.power_right = power_right;
        }
    }

    public struct MotorSteeringOn : ISerializedObject
    {
        // Range: -100..100
        public float power;

        // Range: -200..200
        public float steering;

        /// <summary>
        /// Steering has twice the span of power, -200 to 200.
        /// </summary>
        public MotorSteeringOn(float power, float steering)
        {
            this.power = power;
            this.steering = steering;
        }
    }

    public abstract class SoundType
    {
        protected SoundType() {}
    }

    public class StockSound : SoundType
    {
        public StockSound() : base() {}
    }

    public class CustomSound : SoundType
    {
        public readonly byte[] SoundData;

        /// <summary>
        /// The array is kept by reference, so later changes by the caller show through.
        /// </summary>
        public CustomSound(byte[] soundData) : base()
        {
            SoundData = soundData;
        }
    }

    /// <summary>
    /// The w, htop, hbot values can range from 1.0 to 3.0
    /// </summary>
    public struct StretchableDimensions
    {
        public float w;
        public float htop;
        public float hbot;

        public StretchableDimensions(float w, float htop, float hbot)
        {
            this.w = w;
            this.htop = htop;
            this.hbot = hbot;
        }
    }

    public struct BranchCase<TConnectedScope>
    {
        /// <summary>
        /// Exactly one case in a branch should have null when_value.
        /// </summary>
        public int? when_value; // null if and only if this is the default case

        /// <summary>
        /// Must be non-null (but not annotated as required, because C# is stupid and takes any constructor as
        /// a suggestion when it tries to infer type parameters.
        /// </summary>
        public TConnectedScope body;

        public BranchCase(int? when_value, TConnectedScope body)
        {
            this.when_value = when_value;
            this.body = body;
        }
    }

    /// <summary>
    /// The instance existence of this class indicates that value is guaranteed non-null.
    /// To any pure function, this is equivalent to a non-null T.
    /// </summary>
    public sealed class NonNull<T>
    {
        public readonly T value; // guaranteed to be non-null

        /// <summary>
        /// For a value type T this check never fires, since a boxed value is never null.
        /// </summary>
        public NonNull(T value)
        {
            if (value == null) throw new ArgumentException();
            this.value = value;
        }
    }
}
