/*
 * Switches a vehicle that has both a loader arm and an excavator arm between its two operator
 * seats. CreateIfBackhoeLoader returns an instance only when both arm components are found, and
 * null otherwise. The two cargo anchors are found once and ordered front to back. Changing seat
 * enables one arm, disables the other, moves the cargo manager to the matching anchor, empties the
 * cargo and flips the platform pitch. The seat field starts at front while the back arm starts
 * disabled, so asking for front first changes nothing.
 */
using UnityEngine;
using VehiclePhysics.Specialized;


namespace VehicleDynamics
{
	public class BackhoeLoader : IBackhoeLoader
	{
		public enum SeatPositionType
		{
			front,
			back
		}

		private SeatPositionType seatPosition;

		private IWheelLoader frontArm;
		private IExcavator backArm;
		private CargoAnchorSwitcher frontCargoAnchor;
		private CargoAnchorSwitcher backCargoAnchor;
		private CargoManager cargoManager;

		private Vehicle vehicle;
		private BaseForcefeedbackHardwareConnection _platform;

		public static BackhoeLoader CreateIfBackhoeLoader(Vehicle v)
		{
			IWheelLoader frontArm = v.GetInteriorComponent<IWheelLoader>();
			IExcavator backArm = v.GetInteriorComponent<IExcavator>();

			if (frontArm != null && backArm != null)
			{
				return new BackhoeLoader(v, frontArm, backArm);
			}
			else
			{
				return null;
			}
		}

		private BackhoeLoader(Vehicle v, IWheelLoader frontArm, IExcavator backArm)
		{
			vehicle = v;

			this.frontArm = frontArm;
			this.backArm = backArm;

			cargoManager = v.GetComponentInChildren<CargoManager>();
			FindCargoAndAnchors(v);

			backArm.Enabled = false;
			
			_platform = v.GetComponentInChildren<BaseForcefeedbackHardwareConnection>();
		}
		private void FindCargoAndAnchors(Vehicle v)
		{
			cargoManager = v.GetComponentInChildren<CargoManager>();

			// Find and sort anchors
			CargoAnchorSwitcher[] anchors = v.GetComponentsInChildren<CargoAnchorSwitcher>();

			// Sorting by local z, larger first, puts the forward-most anchor at index 0 and the
			// rearmost at index 1. Fewer than two anchors makes the indexing below throw, and any
			// anchors beyond two are ignored.
			System.Array.Sort(anchors, SortCargoAnchorSwitcher);

			frontCargoAnchor = anchors[0];
			backCargoAnchor = anchors[1];
		}
		
		private int SortCargoAnchorSwitcher(CargoAnchorSwitcher a, CargoAnchorSwitcher b)
		{
			float aZ = vehicle.transform.InverseTransformPoint(a.transform.position).z;
			float bZ = vehicle.transform.InverseTransformPoint(b.transform.position).z;

			// The comparer never returns 0, so anchors at equal z have no fixed order.
			if (aZ > bZ)
				return -1;
			else
				return 1;
		}

		public SeatPositionType SeatPosition
		{
			get { return seatPosition; }
		}

		public void SetSeatPosition(SeatPositionType position)
		{
			// Repeating the current seat skips everything, including the cargo emptying.
			if (seatPosition != position)
			{
				switch (position)
				{
					case SeatPositionType.front:

						SetFrontCargoAnchor();
						frontArm.ArmEnabled = true;
						backArm.Enabled = false;
						cargoManager.Reconfigure(frontCargoAnchor.settings);
						cargoManager.EmptySuddenly();
						_platform.InvertPitch = false;
						
						break;
					case SeatPositionType.back:

						SetBackCargoAnchor();
						frontArm.ArmEnabled = false;
						backArm.Enabled = true;
						cargoManager.Reconfigure(backCargoAnchor.settings);
						cargoManager.EmptySuddenly();
						_platform.InvertPitch = true;
						break;
				}
				seatPosition = position;
			}
		}
		
		// ARM BUCKET
		private void SetFrontCargoAnchor()
		{
			SwitchCargoAnchor(frontCargoAnchor, backCargoAnchor);
		}	
		
		// EXC BUCKET
		private void SetBackCargoAnchor()
		{
			SwitchCargoAnchor(backCargoAnchor, frontCargoAnchor);
		}
		
		
		private void SwitchCargoAnchor(CargoAnchorSwitcher newAnchor, CargoAnchorSwitcher anchorToBeReleased)
		{
			// The old anchor releases the cargo manager before the new anchor takes it.
			anchorToBeReleased.Release(cargoManager);
			newAnchor.Anchor(cargoManager);
		}
	}

}
