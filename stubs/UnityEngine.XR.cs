// Stand-in for the XR headset's input (UnityEngine.XR). No headset is worn until a caller sets
// InputDevices.headPosition; then the center-eye device is valid and reports that position.
namespace UnityEngine.XR
{
    public enum XRNode { CenterEye }

    public struct InputFeatureUsage<T> { }

    public static class CommonUsages
    {
        public static InputFeatureUsage<Vector3> centerEyePosition = new InputFeatureUsage<Vector3>();
    }

    public struct InputDevice
    {
        public bool isValid { get { return InputDevices.headPosition.HasValue; } }

        public bool TryGetFeatureValue(InputFeatureUsage<Vector3> usage, out Vector3 value)
        {
            value = InputDevices.headPosition ?? Vector3.zero;
            return isValid;
        }
    }

    public static class InputDevices
    {
        public static Vector3? headPosition;
        public static InputDevice GetDeviceAtXRNode(XRNode node) { return new InputDevice(); }
    }
}
