/*
 * Holds the scale factors and horizontal limits that Generator reads while turning measurements
 * into polyline coordinates, so each scale property converts one kind of measured value into a
 * horizontal drawing distance. Every scale starts at a fixed default, and the constructor
 * overwrites only the properties named by keys in the supplied dictionary. StartOffset and
 * RightLimit have no initializer and stay 0 unless given. Generator uses StartOffset as half the
 * width of the offset box and as the base line that plotted values start from, and uses RightLimit
 * as the x at which the main value polyline is trimmed.
 */
using System.Collections.Generic;

namespace SolteVel.DiagramGenerator
{
    /// <summary>
    /// 図の出力属性
    /// </summary>
    public class DiagramAttributes
    {
        /// <summary>
        /// スタート位置オフセット
        /// </summary>
        public double StartOffset { get; set; }
        /// <summary>
        /// 描画範囲右端
        /// </summary>
        public double RightLimit { get; set; }
        /// <summary>
        /// 荷重倍率
        /// </summary>
        public double AppliedLoadScale { get; set; } = 0.02;
        /// <summary>
        /// 半回転数倍率
        /// </summary>
        public double HalfTurnsScale { get; set; } = 0.1;
        /// <summary>
        /// 沈下量倍率
        /// </summary>
        public double PilingRateScale { get; set; } = 0.01;
        /// <summary>
        /// 貫入時水圧倍率
        /// </summary>
        public double PresssureScale { get; set; } = 0.4;
        /// <summary>
        /// 回転トルク倍率
        /// </summary>
        public double TorsionMomentScale { get; set; } = 0.01;
        /// <summary>
        /// 囲返しせん断強さ倍率
        /// </summary>
        public double ShearStrengthScale { get; set; } = 0.1;
        /// <summary>
        /// 静的二重管側面圧倍率
        /// </summary>
        public double SidePressureScale { get; set; } = 0.02;
        /// <summary>
        /// 静的二重管先端圧倍率
        /// </summary>
        public double PointPressureScale { get; set; } = 0.25;
        /// <summary>
        /// 静的二重管間隙水圧倍率
        /// </summary>
        public double PorePressureScale { get; set; } = 0.1;
        /// <summary>
        /// ロータリー図同一経過時間倍率
        /// </summary>
        public double PenetrationTimeScale { get; set; } = 0.1;
        /// <summary>
        /// ロータリー図削孔速度倍率
        /// </summary>
        public double PenetrationRateScale { get; set; } = 0.5;
        /// <summary>
        /// ロータリー図ハンマ機構使用幅倍率
        /// </summary>
        public double UsingHammerScale { get; set; } = 1.0;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="diagramParameters">図の出力に使用される係数</param>
        public DiagramAttributes(Dictionary<string, double> diagramParameters)
        {
            // Walks every key/value pair once. A null dictionary makes foreach throw
            // NullReferenceException, and an empty one leaves all defaults in place. A Dictionary
            // holds each key once, so no property can be set twice.
            foreach (KeyValuePair<string, double> pair in diagramParameters)
            {
                double value = pair.Value;
                // The string switch compares keys exactly and case-sensitively. Any key not
                // spelled as one of these cases matches nothing and is silently ignored.
                switch (pair.Key)
                {
                    // スタート位置オフセット
                    case "StartOffset":
                        // Generator treats a value at or below 0.0001 as no offset: no offset box
                        // is drawn and plotted values start from x = 0.
                        StartOffset = value;
                        break;
                    // 描画範囲右端
                    case "RightLimit":
                        // Passed to DiagramPolyline.Trim, where its sign picks the side: a value
                        // of 0 or more cuts points to the right of it, and a negative value cuts
                        // points to the left of it.
                        RightLimit = value;
                        break;
                    // 荷重倍率
                    case "AppliedLoadScale":
                        AppliedLoadScale = value;
                        break;
                    // 半回転数倍率
                    case "HalfTurnsScale":
                        HalfTurnsScale = value;
                        break;
                    // 沈下量倍率
                    case "PilingRateScale":
                        PilingRateScale = value;
                        break;
                    // 貫入時水圧倍率
                    case "PresssureScale":
                        PresssureScale = value;
                        break;
                    // 回転トルク倍率
                    case "TorsionMomentScale":
                        TorsionMomentScale = value;
                        break;
                    // 囲返しせん断強さ倍率
                    case "ShearStrengthScale":
                        ShearStrengthScale = value;
                        break;
                    // 静的二重管側面圧倍率
                    case "SidePressureScale":
                        SidePressureScale = value;
                        break;
                    // 静的二重管先端圧倍率
                    case "PointPressureScale":
                        PointPressureScale = value;
                        break;
                    // 静的二重管間隙水圧倍率
                    case "PorePressureScale":
                        PorePressureScale = value;
                        break;
                    // ロータリー図終了時経過時間倍率
                    case "PenetrationTimeScale":
                        PenetrationTimeScale = value;
                        break;
                    // ロータリー図貫入速度倍率
                    case "PenetrationRateScale":
                        PenetrationRateScale = value;
                        break;
                    // ロータリー図ハンマ機構使用時幅倍率
                    case "UsingHammerScale":
                        UsingHammerScale = value;
                        break;
                }
            }
        }
    }
}
