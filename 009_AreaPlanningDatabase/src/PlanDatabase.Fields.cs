/*
 * Holds the shared tables and the per-instance state of the plan database. Static members are
 * shared by every PlanDatabase instance. These are the regulation table filled from a settings
 * file and the regulation-code-to-text buckets rebuilt when a selection is combined, so whichever
 * instance loads or combines last decides what all instances see. Instance fields hold the chosen
 * border, the info block attributes and the drawing selection, which the selection and editing
 * methods fill in turn. The string arrays feed the option lists of the plan info dialog.
 */
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;

namespace AreaPlanningDatabase
{
    public partial class PlanDatabase : GARNOTRODatabase
    {

        /// <summary>
        /// Gives one integer per area type, and no two types share an integer, so the map can also
        /// be read backwards. Undefined has no entry of its own because it equals None, so a lookup
        /// with Undefined yields 0. Adding Undefined as a separate key would make the initializer
        /// throw on a duplicate key when the class is first used.
        /// </summary>
        public static Dictionary<AreaType,int> AreaTypeXDataMapping =  new Dictionary<PlanDatabase.AreaType, int>() { 
                                                                                 { AreaType.None, 0 },
                                                                                 { AreaType.PlanArea, 11 } ,
                                                                                 { AreaType.Municipality, 15 } ,
                                                                                 { AreaType.Block, 3 }, 
                                                                                 { AreaType.Quarter, 7 },
                                                                                 { AreaType.AreaPart, 1 },
                                                                                 { AreaType.DirectiveAreaPart, 21 },
                                                                                 { AreaType.Site, 2 }, 
                                                                                 { AreaType.BuildArea, 10 },
                                                                                 { AreaType.UndergroundArea, 4 },
                                                                                 { AreaType.PedestrianAreaPart, 5 },
                                                                                 { AreaType.DirectivePedestrianAreaPart, 22 },
                                                                                 { AreaType.DirectiveUndergroundArea, 23 },
                                                                                 { AreaType.DirectiveBuildArea, 24 },
                                                                                 { AreaType.OtherArea, 6 },
                                                                                 { AreaType.PlanObject, 12 },
                                                                                 { AreaType.PlanOrder, 13 }, 
                                                                                 { AreaType.AnyArea, 8 },
                                                                                 { AreaType.DesignArea, 9 },
                                                                                 { AreaType.GeneralPlanArea, 25 } };

        protected static Dictionary<string,string> borderTypes =  new Dictionary<string,string>();

        /// <summary>
        /// Undefined shares None's value, so the two are interchangeable everywhere, and a switch
        /// cannot list both as case labels.
        /// </summary>
        public enum AreaType {

            None = 0,
            Undefined = None,
            PlanArea = 820,
            GeneralPlanArea = 825,
            Municipality = 830,
            Block = 840,
            Quarter = 845,
            AreaPart = 850,
            DirectiveAreaPart = 860,
            Site = 890,
            BuildArea = 900,
            UndergroundArea = 902,
            PedestrianAreaPart = 903,
            DirectivePedestrianAreaPart = 904,
            DirectiveUndergroundArea = 905,
            DirectiveBuildArea = 906,
            OtherArea = 910,
            PlanObject = 920,
            PlanOrder = 930,
            AnyArea = 1000,
            DesignArea = 1596
        }

        /// <summary>
        /// Keyed by Regulation.Code. It is emptied and refilled by
        /// ReadDescriptionsFromRegulationFile and read through GetRegulation, so an empty table
        /// makes every regulation lookup return null.
        /// </summary>
        private static Dictionary<string,Regulation > regulations =  new Dictionary<string,Regulation >();

        /// <summary>
        /// ObjectId.Null means no border has been chosen. Both SelectPlanBorder overloads write
        /// this field.
        /// </summary>
        public ObjectId planBorderId = ObjectId.Null;

        /// <summary>
        /// Filled either by picking or inserting a block in EditPlanInfo or by reading a given
        /// block in SelectPlanInfo. PlanId is built from two of its values.
        /// </summary>
        public BlockAttributes infoBlockAttributes = new BlockAttributes();
        
        protected DwgSelection planObjects =  new DwgSelection();

        /// <summary>
        /// Maps a regulation code to the text ids that belong to lines of that code. It is cleared
        /// and rebuilt by CombineLineRegulationObjects and read by GetLineText.
        /// </summary>
        protected static Dictionary<string, ObjectIdCollection> layerLineTexts = new Dictionary<string,ObjectIdCollection>();

        // language
        internal static string[] languageCodes = {"fi-FI","sv-FI","se-FI","smn-FI","sms-FI"};
        public static string[] languageValues = {"suomi","ruotsi","pohjoissaame","inarinsaame","koltansaame" };

        // combo list value options
        internal static string[] planTypes = { "asemakaava", "ranta-asemakaava", "ajantasa-asemakaava"};
        /// <summary>
        /// Used instead of planTypes when a general plan is edited. The other option lists are the
        /// same for both kinds of plan.
        /// </summary>
        public static string[] planTypesGp = { 
                                               "Strateginen yleiskaava",
                                               "Yleispiirteinen aluevarausyleiskaava", 
                                               "Yksityiskohtainen aluevarausyleiskaava",
                                               "Tuulivoimayleiskaava (MRL 77 a §)",
                                               "Kyläyleiskaava (MRL 44 §)",
                                               "Rantayleiskaava (MRL 72 §)",
                                               "Muu yleiskaava" };


        internal static string[] planPhases = 
            { "Kaavoitusaloite","Valmistelu","Vireilletullut","Kaavaehdotus",
                                                "Hyväksytty kaava", "Voimassa","Kumoutunut","Hylätty"};

        public static string[] planPhasesGp =  new string[] {
                                              "Vireilletullut",
                                              "Kaavaluonnos",
                                              "Kaavaehdotus",
                                              "Hyväksytty",
                                              "Lainvoimainen",
                                              "Osittain voimaantullut",
                                              "Oikaisukehotuksenalainen",
                                              "Kumottu",
                                              "Valituksenalainen",
                                              "Rauennut",
                                              "Ei tiedossa" };

        internal static string[] regulationCollections = { 
                                         "31.3.2000 Ympäristöministeriön asetus MRL:n mukaisista kaavamerkinnöistä",
                                         "1.6.1992 Ympäristöministeriön Asema- ja rakennuskaavamerkinnät ja -määräykset",
                                         "15.1.1980 Sisäasiainministeriön asetus",
                                         "30.9.1959 Sisäasiainministeriön asetus",
                                         "29.6.1943 asetus asemakaavoista",
                                         "1.1.1932 asemakaavalaki",
                                         "Ennen vuotta 1932 laadittu asemakaava" };

        internal static string[] undergroundStatuses = { "Maanpäällinen", "Maanalainen" };

        internal static string[] legalityStatuses = { "Oikeusvaikutteinen", "Oikeusvaikutukseton" };

        /// <summary>
        /// All state comes from field initializers. The static tables stay empty until a regulation
        /// file is read or a selection is combined.
        /// </summary>
        public PlanDatabase() {

        }
    }
}
