/*
 * Each frame, moves the object to ten times the headset's centre-eye position plus its starting
 * position.
 */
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
        
        Vector3 eyePosition = Vector3.zero;
        var device = InputDevices.GetDeviceAtXRNode(XRNode.CenterEye);

        if (device.isValid)
        {
            // The sum reduces to (eyePosition + origin) * 10; a start of (5,0,0) and an eye at
            // (0.1,0,0) give (6,0,0).
            if (device.TryGetFeatureValue(CommonUsages.centerEyePosition, out eyePosition))
                this.transform.position += ((eyePosition + this.origin) - this.transform.position/10)*10;
        }
        
    }
}
