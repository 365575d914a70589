/*
 * Splits a single brake pedal value into retarder and service brake commands and writes both to
 * the controller data, scaled by 10000. The first 80% of pedal travel drives the retarder from 0
 * to 1. Beyond that the retarder stays full and the service brake rises, so 0.9 gives retarder 1
 * and service 0.5. A nonzero emergency brake value overrides this with service braking only, and
 * auto brake forces full service; in both of those cases the stored pedal properties keep their
 * old values.
 */
using VehiclePhysics;
using VehiclePhysics.Specialized;

namespace VehicleDynamics {
    public class Cat798Brakes : RigidFrameHaulerBrakes
    {
        public override void SetRetarderAndServiceBrake(float value)
        {
            var retarder = 0f;
            var service = 0f;
            if (EmergencyBrake > 0f) 
            {
                service = EmergencyBrake;
            }
            else if (!AutoBrakeEnable()) 
            {
                if (value < 0.8) 
                {
                    retarder = MathUtils.Scale(value, 0f, 0.8f, 0f, 1f);
                }
                else 
                {
                    retarder = 1f;
                    service = MathUtils.Scale(value, 0.8f, 1f, 0f, 1f);
                }
                RetarderPedal = retarder;
                ServiceBrake = service;
            }
            else 
            {
                service = 1f;
            }

            VPvehicle.data.Set(0, 2, Utils.Float2ODBII(retarder, 10000));
            VPvehicle.data.Set(0, 4, Utils.Float2ODBII(service, 10000));
        }


    }
}
