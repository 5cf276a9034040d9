using System.Collections.Generic;
using UnityEngine;
using IRDS.Game;

namespace IRDS.AI
{
    /// <summary>
    /// The track's waypoints. waypointsSerialized is the main track in driving order, waypoint 0
    /// being the start line; with AutoClose the last waypoint leads back to the first.
    /// </summary>
    public class IRDSWPManager : IRDSMonobehaviorSingleton<IRDSWPManager>
    {
        public List<Transform> waypointsSerialized = new List<Transform>();
        public List<Transform> waypointsPitsSerialized = new List<Transform>();
        public bool AutoClose = true;
        public bool pitsActive;
        public int initalPitNumber_;
        public int finalPitNumber_;
        public bool dnfCarsOnOtherLayer;
        public LayerMask dnfLayer;
        public bool copModeActive;

        /// <summary>
        /// The lists of the scene's manager, set in its Awake.
        /// </summary>
        public static List<Transform> waypoints;
        public static List<Transform> waypointsPits;

        protected override void Awake()
        {
            _instance = this;
            waypoints = waypointsSerialized;
            waypointsPits = waypointsPitsSerialized;
        }
    }
}
