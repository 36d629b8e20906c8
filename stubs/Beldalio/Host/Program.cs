// Stand-in for the modelling host's part in an import or export:
// `mono BeldalioHost.exe reader.dll file [--write]` loads the reader DLL, logs its log4net output to
// the console, gets the reader options from the DLL's adapter (plain options when it has none) and
// runs its reader on the file into a new model on the feature catalog, then prints each feature of
// the returned set and the model's metadata; with --write it runs the DLL's writer instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Cyvovo.Beldalio.Core;
using Cyvovo.Beldalio.ImExBeldalio;
using Cyvovo.Beldalio.Tools;
using Cyvovo.Core.IO;
using Cyvovo.Core.Math;
using Cyvovo.Core.UI.Progress;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace BeldalioHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return Run(args, Console.Out);
        }

        public static int Run(string[] args, TextWriter output)
        {
            if (args.Length < 2)
            {
                output.WriteLine("usage: BeldalioHost reader.dll file [--write]");
                return 2;
            }
            LogManager.ResetConfiguration();
            var appender = new TextWriterAppender { Writer = output, Layout = new PatternLayout("%level %message%newline") };
            appender.ActivateOptions();
            BasicConfigurator.Configure(appender);

            var types = Assembly.LoadFrom(Path.GetFullPath(args[0])).GetExportedTypes().Where(t => !t.IsAbstract).ToList();
            var adapter = Create<ImExBeldalioFormatAdapterBase>(types);
            ImExFormatAdapterOptionsBase options = new ReadOptionsBase();
            if (adapter != null)
            {
                output.WriteLine("adapter: " + adapter.DisplayName + ", format " + adapter.SupportedFormatName + ", extensions " + string.Join(" ", adapter.SupportedExtensions)
                    + ", multiselect " + adapter.SupportMultiselect + ", reads crs " + adapter.CanPreReadCrs() + ", reads version " + adapter.CanPreReadVersion()
                    + ", crs in file " + adapter.HasCrsInFile() + ", tasks by name " + adapter.DoMatchTasksByName());
                options = adapter.CreateReaderOptions();
                if (adapter.HasReaderUserInterface())
                {
                    output.WriteLine("reader user interface: " + adapter.ShowReaderUserInterface(options));
                }
                output.WriteLine("settings: " + (options as ReadOptionsBase)?.SerializedAdapterSpecificOptions);
            }
            options.FileInfo = new FileInfo(args[1]);
            options.ProgressItem = new ConsoleProgressItem(output);

            if (args.Contains("--write"))
            {
                var writer = Create<ImExFormatWriterBase>(types);
                bool written = writer != null && writer.OnWrite(options);
                writer?.Dispose();
                output.WriteLine("write: " + (writer == null ? "no writer" : written.ToString()));
                return written ? 0 : 1;
            }

            var reader = Create<ImExBeldalioFormatReaderBase>(types);
            var model = new QuadriModel();
            reader.Model = model;
            var set = reader.Read(options) as QuadriFeatureSet;
            reader.Dispose();
            if (set == null)
            {
                output.WriteLine("result: null");
            }
            else
            {
                new FeaturePrinter(set, output).Print();
            }
            foreach (var metadata in model.MetaData)
            {
                output.WriteLine("metadata: " + metadata.Format + ", " + metadata.Filename + ", " + metadata.Version);
            }
            return set == null ? 1 : 0;
        }

        private static T Create<T>(List<Type> types) where T : class
        {
            var type = types.FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
            return type == null ? null : (T)Activator.CreateInstance(type);
        }
    }

    /// <summary>
    /// Prints features numbered in set order: type, name and start date, then attributes nested
    /// (list items by index, associations by feature number) and geometry.
    /// </summary>
    internal class FeaturePrinter
    {
        private readonly QuadriFeatureSet set;
        private readonly TextWriter output;
        private readonly List<QuadriFeatureItem> items;

        public FeaturePrinter(QuadriFeatureSet set, TextWriter output)
        {
            this.set = set;
            this.output = output;
            items = set.ToList();
        }

        public void Print()
        {
            output.WriteLine(set.Count + " features");
            foreach (var item in items)
            {
                output.WriteLine(Reference(item) + (item.VersionStartDate.HasValue ? " from " + item.VersionStartDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) : ""));
                PrintAttributes(item.Attributes, "  ");
                foreach (var spatial in item.SpatialAttributes)
                {
                    output.WriteLine("  " + spatial.SpatialAttributeType.Id + " " + spatial.SpatialAttributeType.Name + " " + Geometry(spatial));
                }
            }
        }

        private void PrintAttributes(QuadriAttributeSet attributes, string indent)
        {
            foreach (var attribute in attributes)
            {
                string head = indent + attribute.AttributeType.Id + " " + attribute.AttributeType.Name;
                if (attribute is QuadriListAttribute list)
                {
                    output.WriteLine(head + ":");
                    int i = 0;
                    foreach (var listItem in list.List)
                    {
                        PrintItem(listItem, indent + "  [" + i++ + "]", indent + "    ");
                    }
                }
                else if (attribute is QuadriStructAttribute || attribute is QuadriAssociationAttribute)
                {
                    PrintItem(attribute, head, indent + "  ");
                }
                else
                {
                    output.WriteLine(head + " = " + attribute);
                }
            }
        }

        private void PrintItem(QuadriBaseAttribute attribute, string head, string indent)
        {
            if (attribute is QuadriStructAttribute structAttribute)
            {
                output.WriteLine(head + ":");
                PrintAttributes(structAttribute.SubAttributes, indent);
            }
            else if (attribute is QuadriAssociationAttribute association)
            {
                output.WriteLine(head + " -> " + (association.AssociatedFeature == null ? "none" : Reference(association.AssociatedFeature)));
            }
        }

        private string Reference(QuadriFeatureItem item)
        {
            int i = items.IndexOf(item);
            return (i < 0 ? "(not in set)" : "#" + i) + " " + item.FeatureType.Id + " " + item.FeatureType.Name + " \"" + item.Name + "\"";
        }

        private static string Geometry(QuadriBaseSpatialAttribute spatial)
        {
            switch (spatial)
            {
                case QuadriPoint3DAttribute point:
                    return "point " + string.Join(" ", point.Points.Select(p => p.Point));
                case QuadriCurve3DAttribute curve:
                    return "curve " + string.Join(" | ", curve.Curves.Select(c => c.LineString));
                case QuadriSolidAttribute solid:
                    var all = solid.OuterLoops.SelectMany(l => l).ToList();
                    var min = new Point3D(all.Min(p => p.X), all.Min(p => p.Y), all.Min(p => p.Z));
                    var max = new Point3D(all.Max(p => p.X), all.Max(p => p.Y), all.Max(p => p.Z));
                    return "solid " + solid.OuterLoops.Count + " sections of " + solid.OuterLoops[0].Count + " points" + (solid.InnerLoops.Count > 0 ? ", hollow" : "")
                        + ", box " + Round(min) + " " + Round(max);
                default:
                    return "";
            }
        }

        private static Point3D Round(Point3D p)
        {
            return new Point3D(Math.Round(p.X, 6), Math.Round(p.Y, 6), Math.Round(p.Z, 6));
        }
    }

    /// <summary>
    /// Shows the reader's progress on the console.
    /// </summary>
    internal class ConsoleProgressItem : IProgressItem
    {
        private readonly TextWriter output;
        private long steps;
        private long done;

        public ConsoleProgressItem(TextWriter output)
        {
            this.output = output;
        }

        public void StartProcess(long steps)
        {
            this.steps = steps;
            done = 0;
        }

        public void SetMessage(string message)
        {
            output.WriteLine("progress: " + message + " (" + steps + " steps)");
        }

        public void PerformStep()
        {
            output.WriteLine("progress: " + ++done + "/" + steps);
        }
    }
}
