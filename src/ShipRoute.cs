/*
 * Holds a trade route as an ordered list of stops, with a cursor to the next stop, and saves it to
 * a binary stream and loads it back. Each stop is written as its type (a short), then the island
 * id, then any subclass data. The loading constructor reads the type first and picks the matching
 * subclass, so each subclass reader consumes exactly what its Save wrote.
 */
using System.IO;
using System.Collections.Generic;

public class ShipRoute {
    public ShipRoute () {
		repeating = false;
		currentPointTarget = 0;
		routePoints = new List<RoutePoint> ();
	}
	public ShipRoute (BinaryReader reader, int saveVer) {
		repeating = reader.ReadBoolean ();
		currentPointTarget = reader.ReadInt32 ();
		int amount = reader.ReadInt32 ();
		routePoints = new List<RoutePoint> ();
		for (int t = 0; t < amount; ++t) {
			// Every PointType value has a case here: trade types carry a resource container, WAIT
			// carries a day, and the rest carry only an island id.
			PointType type = (PointType) reader.ReadInt16 ();
			switch (type) {
			case PointType.LOAD:
			case PointType.SELL:
			case PointType.BUY:
			case PointType.BUY_UP_TO:
			case PointType.LOAD_WAIT_FOR_X:
			case PointType.SELL_DONT_WAIT:
			case PointType.UNLOAD_SPECIFIC:
				routePoints.Add (new TradeRoutePoint (reader, saveVer, type));
				break;

			case PointType.UNLOAD:
			case PointType.UNLOAD_BREAD_AND_JUICE:
			case PointType.BAZAAR_SELL:
			case PointType.UNLOAD_WHEAT:
			case PointType.TAKE_WATER:
			case PointType.DELIVER_WATER:
				routePoints.Add (new RoutePoint (reader, saveVer, type));
				break;

			case PointType.WAIT:
				routePoints.Add (new WaitPoint (reader, saveVer));
				break;
			}
		}
	}

	/// <summary>
	/// Saved as shorts, so new values have to be appended at the end; reordering them would change
	/// how existing saves load.
	/// </summary>
	public enum PointType : short {
		LOAD,
		UNLOAD,
		SELL,
		BUY, 
		WAIT,
		UNLOAD_BREAD_AND_JUICE,
		BAZAAR_SELL,
		UNLOAD_WHEAT,
		TAKE_WATER,
		DELIVER_WATER,
		BUY_UP_TO,
		LOAD_WAIT_FOR_X,
		SELL_DONT_WAIT,
		UNLOAD_SPECIFIC
	}

	public bool repeating;
	public int currentPointTarget;
	public List<RoutePoint> routePoints;

	/// <summary>
	/// True once the cursor passes the last stop, so an empty route is done at once.
	/// </summary>
	public bool IsDone () {
		return currentPointTarget >= routePoints.Count;
	}
	
	public void Save (BinaryWriter writer) {
		writer.Write (repeating);
		writer.Write (currentPointTarget);
		writer.Write (routePoints.Count);
		for (int t = 0; t < routePoints.Count; ++t) {
			routePoints [t].Save (writer);
		}
	} 

	public class RoutePoint {
		public int targetIslandId;
		public PointType pointType;
		/// <summary>
		/// Save doesn't write this field, so a loaded point starts again at -1.
		/// </summary>
		public int lastDayChecked = -1;

		public RoutePoint (int _targetIslandId, PointType _pointType) {
			targetIslandId = _targetIslandId;
			pointType = _pointType;
		}

		/// <summary>
		/// The caller has already read the type, so only the island id is read here.
		/// </summary>
		public RoutePoint (BinaryReader reader, int saveVer, PointType _pointType) {
			pointType = _pointType;
            targetIslandId = reader.ReadInt32 ();
		}

		public virtual void Save (BinaryWriter writer) {
			writer.Write ((short)pointType);
			writer.Write (targetIslandId);
		}
	}
	public class TradeRoutePoint : RoutePoint {
		public ResourceContainer resourcesInvolved;

		public TradeRoutePoint (int _targetIslandId, PointType _pointType, ResourceContainer _resourcesInvolved) : base (_targetIslandId, _pointType) {
			resourcesInvolved = _resourcesInvolved;
		}

		public TradeRoutePoint (BinaryReader reader, int saveVer, PointType _pointType) : base (reader, saveVer, _pointType) {
			resourcesInvolved = new ResourceContainer (reader, saveVer);
		}

		public override void Save (BinaryWriter writer) {
			base.Save (writer);
			resourcesInvolved.Save (writer);
		}
	}

	public class WaitPoint : RoutePoint {
		public int waitDay;

		public WaitPoint (int _targetIslandId, int _dayId) : base (_targetIslandId, PointType.WAIT) {
			waitDay = _dayId;
		}
		public WaitPoint (BinaryReader reader, int saveVer) : base (reader, saveVer, PointType.WAIT) {
            waitDay = reader.ReadInt32 ();
		}

		public override void Save (BinaryWriter writer) {
			base.Save (writer);
			writer.Write (waitDay);
		}
	}
}
