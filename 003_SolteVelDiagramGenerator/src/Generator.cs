/*
 * Turns one investigation's measurement rows into a Drawable made of polylines. The polylines are
 * a start box, an offset box, and up to three series whose x is a scaled measured value and whose
 * y is minus the boring length. The int overload builds DiagramAttributes and Investigation from
 * raw data and then delegates. Rows are read in order, and each row is compared with the depth of
 * the last accepted row, so values are drawn as steps over each depth interval. The class is
 * exported to MEF as IDiagramGenerator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing.Drawing2D;
using System.Linq;

namespace SolteVel.DiagramGenerator
{
    /// <summary>
    /// 図生成のためのメインクラス
    /// </summary>
    [Export(typeof(IDiagramGenerator))]
    public class Generator : IDiagramGenerator
    {
        public double StartBaseWidth { get; set; } = 1.0;

        /// <summary>
        /// 柱状図生成
        /// </summary>
        /// <param name="investigationFeatureTypeId">調査方法のID</param>
        /// <param name="startLength">スタートの掘進長</param>
        /// <param name="measurements">計測値リスト（掘進長、荷重、半回転数、沈下量、貫入時水圧、回転トルク、側面圧、先端圧、間隙水圧、貫入時間、貫入速度、ハンマの作動、原位置せん断強さ、練返しせん断強さ）</param>
        /// <param name="diagramParameters">図の出力に使用される係数</param>
        /// <returns>図を表すオブジェクト</returns>
        public Drawable Generate(
            int investigationFeatureTypeId, double startLength, 
            List<List<double?>> measurements,
            Dictionary<string,double> diagramParameters)
        {
            // 属性作成
            DiagramAttributes attributes = new DiagramAttributes(diagramParameters);

            // Investigation作成
            Investigation investigation = new Investigation(investigationFeatureTypeId, startLength, measurements);

            // An unknown investigationFeatureTypeId leaves the Investigation with Method Unknown,
            // StartLength 0 and no rows. The result can then hold at most a zero-height offset
            // box.
            return Generate(investigation, attributes);
        }

        public Drawable Generate(Investigation investigation, DiagramAttributes attributes)
        {
            // 図
            var drawable = new Drawable();

            // 掘進開始スタート幅
            if (Math.Abs(investigation.StartLength) > 0.001)
            {
                // Skipped when StartLength is within 0.001 of zero. The box is StartBaseWidth
                // wide, centred on x = 0, and hangs from y = 0 down to -StartLength.
                drawable.Polylines.Add(new DiagramPolyline(StartBaseWidth, investigation.StartLength));
            }

            // スタート位置オフセット
            double startOffset = attributes.StartOffset;
            if (startOffset > 0.0001)
            {
                drawable.Polylines.Add(new DiagramPolyline(2.0 * startOffset, investigation.Length));
            }

            double prevLength = 0.0;
            bool isFirst = true;

            // 荷重及び凡例値など
            var valuePolyline = new DiagramPolyline(investigation.Measurements.Count);
            // 回転トルク
            var torsionPolyline = new DiagramPolyline(investigation.Measurements.Count);
            // 間隙水圧
            var porePressurePolyline = new DiagramPolyline(investigation.Measurements.Count);

            foreach (var items in investigation.Measurements)
            {
                bool addValuesBaseZero = false;
                bool addTorsionBaseZero = false;
                bool addValueHorizontalLines = false;

                // 掘進長
                double boringLength = items.BoringLength;

                // 掘進長差
                if (Math.Abs(boringLength - prevLength) < 0.001)
                {
                    // A row whose boring length is within 0.001 of the previous accepted depth is
                    // skipped, and prevLength is not updated. This keeps the divisions by
                    // boringLength - prevLength below away from zero, and it also skips a first
                    // row at depth 0.
                    continue;
                }

                // 計算結果の値
                double? resultValue = null;
                double? resultTorsion = null;
                double? resultPore = null;

                // 各計測値から値を求める
                // 荷重及びハーフターン
                if (investigation.Method == InvestigationMethod.WeightSounding)
                {
                    if (items.AppliedLoad != null && items.HalfTurns != null)
                    {
                        // 1ハーフターン0.2m毎に半回転の値を積算するため0.2にしている
                        
                        resultValue = items.AppliedLoad;
                        // Adding 0.5 before the int cast rounds a non-negative count to the
                        // nearest whole number; for example, 11.6 becomes 12.
                        int halfTurns = (int)(items.HalfTurns.Value + 0.5);
                        if (items.HalfTurns.Value > -0.001)
                        {
                            if (halfTurns != 0)
                            {
                                // Counts half turns per 0.2 m of the interval. Example: 12 half
                                // turns over 0.25 m with scale 0.1 give 0.1 × 12 × 0.2 / 0.25 =
                                // 0.96, drawn to the right of the base line.
                                resultValue = attributes.HalfTurnsScale * halfTurns * 0.2 / (boringLength - prevLength);
                            }
                            else
                            {
                                // With no half turns, the load is drawn on the left instead.
                                // Subtracting 2 × startOffset moves the base from +startOffset to
                                // -startOffset. Example: load 0.75, scale 0.02 and offset 0.5 give
                                // -1.015, which is plotted at 0.5 - 1.015 = -0.515.
                                resultValue = -attributes.AppliedLoadScale * resultValue - 2.0 * startOffset;
                            }
                        }
                    }
                }
                // 沈下量及び貫入時水圧
                else if (investigation.Method == InvestigationMethod.RamSounding)
                {
                    // LineStyle belongs to the whole polyline. Each row resets it to Dash and a
                    // pressure row sets it to Solid, so the style left by the last RamSounding row
                    // is the one drawn.
                    valuePolyline.LineStyle = DashStyle.Dash;

                    if (items.PilingRate != null)
                    {
                        // Normalises the piling rate to 0.2 m: a rate of 5 over a 0.1 m interval
                        // gives 10, and the default scale of 0.01 turns that into 0.1.
                        double rate = items.PilingRate.Value * 0.2 / (boringLength - prevLength);
                        addValueHorizontalLines = true;

                        resultValue = attributes.PilingRateScale * rate;
                    }
                    else if (items.PressurePhasePressure != null)
                    {
                        addValuesBaseZero = true;
                        valuePolyline.LineStyle = DashStyle.Solid;
                        resultValue = attributes.PresssureScale * items.PressurePhasePressure.Value / 1000.0;
                    }
                    // トルク
                    if (items.TorsionMoment != null)
                    {
                        // Torque is multiplied by 1000 and negated. IsAtLeft makes the torque
                        // series start from -startOffset, so it grows leftward.
                        resultTorsion = -attributes.TorsionMomentScale * 1000.0 * items.TorsionMoment.Value;
                        torsionPolyline.IsAtLeft = true;
                    }

                }
                // 囲い返しせん断
                else if (investigation.Method == InvestigationMethod.VaneTest)
                {
                    addValuesBaseZero = true;
                    addTorsionBaseZero = true;
                    addValueHorizontalLines = true;

                    double scale = attributes.ShearStrengthScale;

                    // せん断強さ
                    if (items.UndisturbedShearStrength != null)
                    {
                        // Undisturbed strength goes to the main series and disturbed strength
                        // reuses the torque series. Both add one point per row.
                        resultValue = scale * items.UndisturbedShearStrength.Value;
                    }
                    if (items.DisturbedShearStrength != null)
                    {
                        resultTorsion = scale * items.DisturbedShearStrength.Value;
                    }
                }
                // 静的二重管
                else if (investigation.Method == InvestigationMethod.ConePenetrationTest)
                {
                    addValuesBaseZero = true;
                    addTorsionBaseZero = true;

                    // 側面圧
                    if (items.SidePressure != null)
                    {
                        resultValue = attributes.SidePressureScale * items.SidePressure.Value;
                    }
                    // 先端圧
                    if (items.PointPressure != null)
                    {
                        resultTorsion = attributes.PointPressureScale * items.PointPressure.Value;
                    }
                    // 間隙水圧
                    if (items.PorePressure != null)
                    {
                        // Pore pressure is negated so it grows leftward from +startOffset. It has
                        // its own polyline, and because addValuesBaseZero is true here, each row
                        // adds one point.
                        resultPore = -attributes.PorePressureScale * items.PorePressure.Value;
                    }
                }
                // 土・岩ボーリング
                else if (investigation.Method == InvestigationMethod.SoilRockDrilling)
                {
                    // ロータリー
                    if (items.PenetrationTime != null)
                    {
                        // Penetration time is negated and plotted as steps from +startOffset. When
                        // it is present, rate, load and hammer are not read.
                        resultValue = -attributes.PenetrationTimeScale * items.PenetrationTime;
                    }
                    else
                    {
                        if (items.PenetrationRate != null && items.AppliedLoad != null)
                        {
                            addValuesBaseZero = true;

                            if (Math.Abs(items.PenetrationRate.Value) < 0.0001)
                            {
                                resultValue = 0.0;
                            }
                            else
                            {
                                resultValue = attributes.PenetrationRateScale * items.AppliedLoad.Value / items.PenetrationRate.Value;
                            }

                            // ハンマ
                            if (items.UsingHammer != null)
                            {
                                resultTorsion = -attributes.UsingHammerScale * items.UsingHammer.Value;
                                torsionPolyline.IsAtLeft = true;
                            }
                        }
                    }
                }

                // ねじれ点を追加
                if (resultTorsion != null)
                {
                    double point = (torsionPolyline.IsAtLeft ? -startOffset : startOffset) + resultTorsion.Value;
                    // Without base zero, each value becomes a vertical step from -prevLength down
                    // to -boringLength. With base zero, only the point at the row's depth is
                    // added.
                    if (!addTorsionBaseZero)
                    {
                        // 一端ゼロ
                        torsionPolyline.AddPoint(point, -prevLength);
                    }
                    torsionPolyline.AddPoint(point, -boringLength);
                }

                // 間隙水圧
                if (resultPore != null)
                {
                    double point = (porePressurePolyline.IsAtLeft ? -startOffset : startOffset) + resultPore.Value;
                    if (!addValuesBaseZero)
                    {
                        // 一端ゼロ
                        porePressurePolyline.AddPoint(point, -prevLength);
                    }
                    porePressurePolyline.AddPoint(point, -boringLength);
                }

                // メイン値を追加
                if (resultValue != null)
                {
                    double startPoint = (valuePolyline.IsAtLeft ? -startOffset : startOffset);
                    double resPoint = startPoint + resultValue.Value;
                    if (addValuesBaseZero)
                    {
                        // 水圧、Nr、Nd、Nscが対象
                        valuePolyline.AddPoint(resPoint, -boringLength);
                    }
                    else
                    {
                        // For step series, the first value starts at the base line, which draws a
                        // horizontal stroke at the first depth. Each later row adds a point at the
                        // previous depth, so the line jumps sideways to the new value before it
                        // descends.
                        if (isFirst)
                        {
                            // 最初はスタート位置から
                            valuePolyline.AddPoint(startPoint, -boringLength);
                        }
                        else
                        {
                            valuePolyline.AddPoint(resPoint, -prevLength);
                        }
                        valuePolyline.AddPoint(resPoint, -boringLength);
                    }
                    isFirst = false;

                    // スタート位置からの横線を追加
                    if (addValueHorizontalLines)
                    {
                        // Draws a horizontal bar at the row's depth back to the base line and out
                        // again. This leaves the line at resPoint for the next row.
                        valuePolyline.AddPoint(startPoint, -boringLength);
                        valuePolyline.AddPoint(resPoint, -boringLength);
                    }
                }

                prevLength = boringLength;
            }

            // 凡例値のトリミング
            if (valuePolyline.Points.Count > 1)
            {
                // Only the main series is trimmed, at RightLimit. With RightLimit left at its
                // default of 0, Trim keeps only the parts with X at or below 0.
                drawable.Polylines.AddRange(valuePolyline.Trim(attributes.RightLimit));
            }
            // 回転トルクを追加
            if (torsionPolyline.Points.Count > 1)
            {
                // The torque and pore series are added whole and untrimmed. A series with one
                // point or none is left out.
                drawable.Polylines.Add(torsionPolyline);
            }
            // 間隙水圧を追加
            if (porePressurePolyline.Points.Count > 1)
            {
                drawable.Polylines.Add(porePressurePolyline);
            }

            return drawable;
        }
    }
}
