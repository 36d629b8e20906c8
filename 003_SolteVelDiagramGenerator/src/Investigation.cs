using System;
using System.Collections.Generic;
using System.Linq;

namespace SolteVel.DiagramGenerator
{
    /// <summary>
    /// 調査方法
    /// </summary>
    public enum InvestigationMethod
    {
        /// <summary>
        /// 不明
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// スウェーデン式サウンディング試験
        /// </summary>
        WeightSounding = 1500016,
        /// <summary>
        /// 静的二重管コーン貫入試験
        /// </summary>
        ConePenetrationTest = 1500012,
        /// <summary>
        /// ラム貫入試験
        /// </summary>
        RamSounding = 1500021,
        /// <summary>
        /// 囲い返し試験
        /// </summary>
        VaneTest = 1500017,
        /// <summary>
        ///孔内水平載荷試験 
        /// </summary>
        PressometerTest = 1500062,
        /// <summary>
        /// 土・岩ボーリング
        /// </summary>
        SoilRockDrilling = 1500020,
    }
    /// <summary>
    /// 調査情報を保持するクラス
    /// </summary>
    public class Investigation
    {
        /// <summary>
        /// 調査方法
        /// </summary>
        public InvestigationMethod Method { get; private set; }
        /// <summary>
        /// スタートの掘進長
        /// </summary>
        public double StartLength { get; set; }

        /// <summary>
        /// 掘進長
        /// </summary>
        public double Length => Measurements.Any() ? Measurements.Last().BoringLength : 0.0;
        /// <summary>
        /// 各計測値のリスト
        /// </summary>
        public List<MeasurementValues> Measurements { get; set; } = new List<MeasurementValues>();

        /// <summary>
        /// An undefined method id leaves Method as Unknown and Measurements empty, which produces a
        /// diagram with no traces.
        /// </summary>
        public Investigation(int investigationFeatureTypeId, double startLength, List<List<double?>> measurementLists)
        {
            // 不正な値
            if (!Enum.IsDefined(typeof(InvestigationMethod), investigationFeatureTypeId))
            {
                // StartLength also stays 0 here, so no start box is drawn.
                return;
            }

            Method = (InvestigationMethod)investigationFeatureTypeId;
            StartLength = startLength;

            foreach (var measurements in measurementLists)
            {
                // Measurements are kept in the given order; Length takes the last entry's depth,
                // not the largest one.
                Measurements.Add(new MeasurementValues(measurements));
            }
        }
    }
}
