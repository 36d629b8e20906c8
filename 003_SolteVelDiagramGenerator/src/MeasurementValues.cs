/*
 * Unpacks one measurement row, given as a positional list of nullable numbers, into named
 * read-only properties that Generator reads according to the investigation method. Each index maps
 * to one quantity in a fixed order. A null entry means the quantity is absent, and Generator
 * checks for that before using it.
 */
using System.Collections.Generic;

namespace SolteVel.DiagramGenerator
{
    /// <summary>
    /// 計測データを保持するクラス
    /// </summary>
    public class MeasurementValues
    {
        /// <summary>
        /// 掘進長
        /// </summary>
        public double BoringLength { get; private set; }
        /// <summary>
        /// 荷重
        /// </summary>
        public double? AppliedLoad { get; private set; }
        /// <summary>
        /// 1m沈下毎のロッドの回転数
        /// </summary>
        public double? HalfTurns { get; private set; }
        /// <summary>
        /// 沈下量
        /// </summary>
        public double? PilingRate { get; private set; }
        /// <summary>
        /// 貫入時水圧
        /// </summary>
        public double? PressurePhasePressure { get; private set; }
        /// <summary>
        /// 回転トルク
        /// </summary>
        public double? TorsionMoment { get; private set; }
        /// <summary>
        /// 静的二重管側面圧
        /// </summary>
        public double? SidePressure { get; private set; }
        /// <summary>
        /// 静的二重管先端圧
        /// </summary>
        public double? PointPressure { get; private set; }
        /// <summary>
        /// 静的二重管間隙水圧
        /// </summary>
        public double? PorePressure { get; private set; }
        /// <summary>
        /// 貫入時間
        /// </summary>
        public double? PenetrationTime { get; private set; }
        /// <summary>
        /// 貫入速度
        /// </summary>
        public double? PenetrationRate { get; private set; }
        /// <summary>
        /// ハンマの作動
        /// </summary>
        public double? UsingHammer { get; private set; }
        /// <summary>
        /// 原位置せん断強さ
        /// </summary>
        public double? UndisturbedShearStrength { get; private set; }
        /// <summary>
        /// 練返しせん断強さ
        /// </summary>
        public double? DisturbedShearStrength { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="measurements">値のリスト</param>
        public MeasurementValues(List<double?> measurements)
        {
            // Index 0 is the boring length, and a null there becomes 0.0. Generator skips such a
            // row like any row at the previous accepted depth, which is 0 for the first row.
            BoringLength = measurements[0] ?? 0.0;
            // Indexes 1 to 13 are copied as they are, nulls included. The list needs at least 14
            // entries, or the indexer throws ArgumentOutOfRangeException, and any entries after
            // index 13 are ignored.
            AppliedLoad = measurements[1];
            HalfTurns = measurements[2];
            PilingRate = measurements[3];
            PressurePhasePressure = measurements[4];
            TorsionMoment = measurements[5];
            SidePressure = measurements[6];
            PointPressure = measurements[7];
            PorePressure = measurements[8];
            PenetrationTime = measurements[9];
            PenetrationRate = measurements[10];
            UsingHammer = measurements[11];
            UndisturbedShearStrength = measurements[12];
            DisturbedShearStrength = measurements[13];
        }
    }
}
