using System.Collections.Generic;

namespace SolteVel.DiagramGenerator
{
    /// <summary>
    /// 柱状図生成 (exported by Generator through MEF)
    /// </summary>
    public interface IDiagramGenerator
    {
        Drawable Generate(int investigationFeatureTypeId, double startLength, List<List<double?>> measurements, Dictionary<string, double> diagramParameters);
    }
}
