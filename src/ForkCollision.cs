/*
 * Callback for a fork contact, with its source, contact and hit tags.
 */
using QuanevexCommon.VO;
using UnityEngine;

namespace VehicleDynamics
{
    public delegate void ForkCollision(GameObject collisionSource, agxCollide.GeometryContact geometryContact, Tags[] tags);
}
