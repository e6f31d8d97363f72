using UnityEngine;
using UnityEngine.XR;

public class MovementScaler : MonoBehaviour
{
    private Vector3 origin;
    private void Start()
    {
        this.origin = this.transform.position / 10;
    }

    private void Update()
    {
        
        Quaternion tempQuat = Quaternion.identity;
        Vector3 tempVec = Vector3.zero;
        var device = InputDevices.GetDeviceAtXRNode(XRNode.CenterEye);

        if (device.isValid)
        {
            if (device.TryGetFeatureValue(CommonUsages.centerEyePosition, out tempVec))
                this.transform.position += ((tempVec + this.origin) - this.transform.position/10)*10;
        }
        
    }
}
