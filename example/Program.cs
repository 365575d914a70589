/*
 * Builds a forklift by hand: a Vehicle with its physics base, a lifter whose four mast joints come
 * from AddJoint, and a power train, clutch, dead-man, emergency stop and engine actuator. A
 * Zenject container bound to the vehicle as IVehicleService injects every behaviour before the
 * engine loop is stepped. The run drives the mast at full throttle and prints the lifter, then
 * engages the emergency stop and prints it again. Last, it builds a dashboard with the auto-speed
 * panel, feeds its bus and prints each lamp's alpha.
 */
using System;
using AGXUnity;
using TellaDor.HUD;
using UnityEngine;
using UnityEngine.UI;
using VehicleDynamics;
using VehicleDynamics.AGX;
using VehiclePhysics;
using Zenject;

/// <summary>
/// The host's part: builds what a scene would hold, plays the engine's injection and steps the
/// engine loop.
/// </summary>
public static class Program
{
    public static void Main()
    {
        GameObject forklift = new GameObject("Forklift");
        Vehicle vehicle = forklift.AddComponent<Vehicle>();
        forklift.AddComponent<VehicleBase>();
        FFLiftAGX lifter = forklift.AddComponent<FFLiftAGX>();
        lifter.cons_lift = AddJoint(forklift, "Lift", 0f, 3f);
        lifter.cons_tilt = AddJoint(forklift, "Tilt", -0.1f, 0.1f);
        lifter.cons_side = AddJoint(forklift, "Side", -0.1f, 0.1f);
        lifter.cons_shift = AddJoint(forklift, "Shift", 0f, 0.5f);
        PowerTrainAGX powerTrain = forklift.AddComponent<PowerTrainAGX>();
        forklift.AddComponent<ClutchSystemAGX>();
        forklift.AddComponent<DeadMan>();
        EmergencyStopDevice emergencyStop = forklift.AddComponent<EmergencyStopDevice>();
        forklift.AddComponent<LFEngineActuator>();

        // The service is bound before the Inject loop, so every behaviour that asks for
        // IVehicleService gets this vehicle; GetComponentsInChildren also reaches the joint
        // objects.
        DiContainer container = new DiContainer();
        container.BindInstance<IVehicleService>(vehicle);
        foreach (MonoBehaviour behaviour in forklift.GetComponentsInChildren<MonoBehaviour>())
            container.Inject(behaviour);

        lifter.cons_lift.CurrentAngle = 1.2f;
        powerTrain.NormalizedThrottle = 1f;
        lifter.NormalizedLifterSpeedCmd = 1f;
        EngineLoop.Step(10);
        Console.WriteLine(lifter.ToString());

        emergencyStop.Stopped = true;
        EngineLoop.Step(2);
        Console.WriteLine(lifter.ToString());

        GameObject screen = new GameObject("Screen");
        DataBus bus = screen.AddComponent<HScreen>().DataBus;
        GameObject panel = new GameObject("AutoSpeedModePanel");
        // Parenting under the screen lets HScreen.Start find the panel's handler with
        // GetComponentsInChildren.
        panel.transform.parent = screen.transform;
        HDES_EH5000_AutoSpeedMode lamps = panel.AddComponent<HDES_EH5000_AutoSpeedMode>();
        lamps.Off = panel.AddComponent<Image>();
        lamps.AutoCruise = panel.AddComponent<Image>();
        lamps.AutoRetard = panel.AddComponent<Image>();
        lamps.AutoCruisePreselected = panel.AddComponent<Image>();
        lamps.AutoRetardPreselected = panel.AddComponent<Image>();
        lamps.RetarderIcon = panel.AddComponent<Image>();
        lamps.KmPerHourIconsInPanel = new[] { panel.AddComponent<Image>() };
        lamps.TargetSpeed = panel.AddComponent<Text>();
        panel.AddComponent<EH5000AutoSpeedModeHandler>();
        // One step runs the screen's Start, which hands the bus to each panel handler before any
        // value is set.
        EngineLoop.Step();

        bus.SetValue(DataBusKey.AutoSpeedMode, PreselectionAutoSpeedMode.Cruise);
        // The first value of each key always counts as a change, so subscribers fire; 1 is key on,
        // since -1 means off.
        bus.SetValue(DataBusKey.IgnitionKey, 1);
        EngineLoop.Step(110);
        Console.WriteLine("-- Auto Speed Panel ---");
        // Alpha 1 means shown and 0 hidden, as SetActive writes it.
        Console.WriteLine($"Off: {lamps.Off.color.a}");
        Console.WriteLine($"AutoCruise: {lamps.AutoCruise.color.a}");
        Console.WriteLine($"AutoRetard: {lamps.AutoRetard.color.a}");
        Console.WriteLine($"AutoCruisePreselected: {lamps.AutoCruisePreselected.color.a}");
        Console.WriteLine($"AutoRetardPreselected: {lamps.AutoRetardPreselected.color.a}");
    }

    /// <summary>
    /// A mast joint under the vehicle, with its speed, lock and range controllers.
    /// </summary>
    private static Constraint AddJoint(GameObject vehicle, string name, float min, float max)
    {
        GameObject joint = new GameObject(name);
        joint.transform.parent = vehicle.transform;
        joint.AddComponent<TargetSpeedController>();
        joint.AddComponent<LockController>();
        // The controllers share the joint's GameObject because Constraint.GetController looks only
        // there; Lift, for one, gets the range 0 to 3.
        joint.AddComponent<RangeController>().Range = new RangeReal(min, max);
        return joint.AddComponent<Constraint>();
    }
}
