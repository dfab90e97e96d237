/*
 * Turns a needle about one local axis in proportion to a target car's planar speed each frame. The
 * rotation is added to the pose captured at start, and nothing moves until car is set through the
 * field or the write-only property.
 */
using UnityEngine;

public class SpeedoMeter : MonoBehaviour
{
    public enum Axis{ X, Y, Z }

    public GameObject car;
    public GameObject Car
    {
        set
        {
            car = value;
        }
    }
    public int maxAngle;
    public int maxSpeed;
    public Axis axis;

    Vector2 vel;
    public Vector3 angles;

    public Vector3 startAngle;

    void Start()
    {
        angles = Vector3.zero;
        this.startAngle = transform.localEulerAngles;
    }

    void Update()
    {
        if (this.car == null)
        {
            return;
        }
        
        // Projecting velocity onto the car's forward and right axes drops vertical motion.
        this.vel.x  = Vector3.Dot(this.car.rigidbody.velocity, this.car.transform.forward);
        this.vel.y  = Vector3.Dot(this.car.rigidbody.velocity, this.car.transform.right);

        // 3.6 converts meters per second to km/h.
        float Speed = this.vel.magnitude * 3.6f;
        switch (this.axis)
        {
            case Axis.X:
                // Not clamped: with maxAngle 270 and maxSpeed 200, a speed of 100 gives 135
                // degrees and 300 gives 405. A maxSpeed of 0 makes the float division infinite or
                // NaN.
                this.angles.x = this.maxAngle * (Speed / this.maxSpeed);
                break;
            case Axis.Y:                         
                this.angles.y = this.maxAngle * (Speed / this.maxSpeed);                
                break;
            case Axis.Z:                     
                this.angles.z = this.maxAngle * (Speed / this.maxSpeed);
                break;
        }

        transform.localEulerAngles = startAngle + angles;
    }
}
