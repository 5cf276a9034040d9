/*
 * Serializable bundle of AI driving parameters, nearly all kept as a Min and Max pair so each
 * quantity is given as a range; only LookAheadConst and the sub-track choice mode are single
 * values. The defaults keep every Min no greater than its Max, and several pairs, such as
 * LOOKAHEAD_FACTOR at 1 and 1, collapse to one point.
 */
using UnityEngine;
using System;

namespace IRDS.Game
{
	[Serializable]
	public class DriversSettings
	{
		/// <summary>
		/// Both bounds start at 0, giving a zero-width range unless the inspector or code sets
		/// them.
		/// </summary>
		public float humanErrorMin;
		public float humanErrorMax;
		public IRDS.AI.IRDSCarControllerAI.SubTrackChooseModes subTrackChoosedMode = IRDS.AI.IRDSCarControllerAI.SubTrackChooseModes.Fastest;
		public float AggressivenessOnBrakeMin = 1f;
		public float AggressivenessOnBrakeMax = 1.2f;
		public float speedSteeringFactorMin = 2f;
		public float speedSteeringFactorMax = 3.5f;
		public float LOOKAHEAD_FACTORMin = 1f;
		public float LOOKAHEAD_FACTORMax = 1f;
		public float LookAheadConst = 10f;
		public float CorneringSpeedFactorMin = 1.5f;
		public float CorneringSpeedFactorMax = 1.6f;
		public float maxDriftAngleMin = 0.8f;
		public float maxDriftAngleMax = 5f;
		public float driftingThrotleFactorMin = 0.3f;
		public float driftingThrotleFactorMax = 0.5f;
		public float steeringDriftFactorMin = 0.1f;
		public float steeringDriftFactorMax = 0.35f;
		public float sideAvoidingFactorMin = 1f;
		public float sideAvoidingFactorMax = 1f;
		public float collisionSideFactorMin = 1f;
		public float collisionSideFactorMax = 1f;
		public float overtakeFactorMin = 1f;
		public float overtakeFactorMax = 1f;
		/// <summary>
		/// This range crosses zero, from -3 to 1; besides trgtDistFromPlayer it is the only default
		/// pair that allows negative values.
		/// </summary>
		public float overtakeSpeedDiferenceMin = -3f;
		public float overtakeSpeedDiferenceMax = 1f;
		/// <summary>
		/// Four fields bound two bounds: the lower increment ranges from 0.015 to 0.03 and the
		/// upper from 0.03 to 0.035, so the ranges touch at 0.03 and, under the defaults, a lower
		/// value never exceeds an upper one.
		/// </summary>
		public float overtakeOffsetIncrementMinMin = 0.015f;
		public float overtakeOffsetIncrementMinMax = 0.03f;
		public float overtakeOffsetIncrementMaxMin = 0.03f;
		public float overtakeOffsetIncrementMaxMax = 0.035f;
		public float backToLineIncrementMin = 0.01f;
		public float backToLineIncrementMax = 0.012f;
		public float shifFactorMin = 0.35f;
		public float shifFactorMax = 0.55f;
		public float shiftUpFactorMin = 0.95f;
		public float shiftUpFactorMax = 0.95f;
		public float tyrechangePorcentageMin = 0.1f;
		public float tyrechangePorcentageMax = 0.25f;
		public float fuelloadPorcentageMin = 0.1f;
		public float fuelloadPorcentageMax = 0.25f;
		public float FullAccelMaringMin = 1f;
		public float FullAccelMaringMax = 2f;
		public float frontCollDistMin = 50f;
		public float frontCollDistMax = 100f;
		public float backCollDistMin = 25f;
		public float backCollDistMax = 50f;
		public float sideMarginMin = 0.2f;
		public float sideMarginMax = 0.3f;
		public float heightMarginMin = 5f;
		public float heightMarginMax = 10f;
		public float LENGTH_MARGINMin = 0.5f;
		public float LENGTH_MARGINMax = 1f;
		public float SIDE_MARGINMin = 0.2f;
		public float SIDE_MARGINMax = 0.25f;
		public float offTrackThrottleMulpilierMin = 1f;
		public float offTrackThrottleMulpilierMax = 1f;
		public float jumpThrottleMulpilierMin = 1f;
		public float jumpThrottleMulpilierMax = 1f;
		public float jumpThrottleTimeMin = 0.5f;
		public float jumpThrottleTimeMax = 0.5f;
		/// <summary>
		/// Symmetric around zero in the defaults, from -25 to 25.
		/// </summary>
		public float trgtDistFromPlayerMin = -25f;
		public float trgtDistFromPlayerMax = 25f;
		public float trgtDistPlayerThresholdMin = 25f;
		public float trgtDistPlayerThresholdMax = 50f;
		/// <summary>
		/// The DAC fields nest ranges the same way: braking minimum 0.5 to 0.8 sits below maximum 1
		/// to 2, and cornering minimum 0.8 to 1.1 sits below maximum 1.5 to 2.
		/// </summary>
		public float minAgressOnBrkDACMin = 0.5f;
		public float minAgressOnBrkDACMax = 0.8f;
		public float maxAgressOnBrkDACMin = 1f;
		public float maxAgressOnBrkDACMax = 2f;
		public float minCornerSpdFctrDACMin = 0.8f;
		public float minCornerSpdFctrDACMax = 1.1f;
		public float maxCornerSpdFctrDACMin = 1.5f;
		public float maxCornerSpdFctrDACMax = 2f;
	}
}
