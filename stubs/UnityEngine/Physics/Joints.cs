// Stand-in for Unity's Joint, HingeJoint and ConfigurableJoint with their drive and limit structs: plain value holders, no constraint solving.
namespace UnityEngine
{
    public enum ConfigurableJointMotion { Locked = 0, Limited = 1, Free = 2 }

    public struct JointDrive
    {
        public float positionSpring { get; set; }
        public float positionDamper { get; set; }
        public float maximumForce { get; set; }
    }

    public struct SoftJointLimit
    {
        public float limit { get; set; }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 connectedAnchor = Vector3.zero;
    }

    public class HingeJoint : Joint
    {
    }

    public class ConfigurableJoint : Joint
    {
        public Quaternion targetRotation = Quaternion.identity;
        public ConfigurableJointMotion angularXMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularYMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularZMotion = ConfigurableJointMotion.Free;
        public SoftJointLimit lowAngularXLimit;
        public SoftJointLimit highAngularXLimit;
        public SoftJointLimit angularYLimit;
        public SoftJointLimit angularZLimit;
        /// <summary>
        /// In this stub a new ConfigurableJoint's drives start at all zeros, so maximumForce is 0;
        /// in Unity a new ConfigurableJoint's drives start with maximumForce at float.MaxValue, so
        /// copying a default drive here gives a zero force cap.
        /// </summary>
        public JointDrive angularXDrive;
        public JointDrive angularYZDrive;
    }
}
