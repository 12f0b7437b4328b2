// Stand-in for Revit's RevitAPI.dll: the built-in category, parameter and parameter-group enums the add-in
// names. The numeric values are the stand-in's own, except the two categories that the add-in compares
// with Revit's numbers (010 AppJoin). Written for this project from its callers; not Autodesk code.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_GenericModel = -101,
        OST_Lines = -102,
        OST_Levels = -103,
        OST_Views = -104,
        OST_ElectricalEquipment = -105,
        OST_CableTray = -2008130,
        OST_Conduit = -107,
        OST_CableTrayFitting = -2008126,
        OST_ConduitFitting = -109,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_DESCRIPTION = -201,
        FAMILY_ALWAYS_VERTICAL = -202,
        ELEC_RACEWAY_BOTTOM_OFFSET = -203,
        RBS_OFFSET_PARAM = -204,
        RBS_CABLETRAY_WIDTH_PARAM = -205,
        RBS_CABLETRAY_HEIGHT_PARAM = -206,
        RBS_CABLETRAYFITTING_WIDTH_PARAM = -207,
        RBS_CABLETRAYFITTING_HEIGHT_PARAM = -208,
        RBS_CURVETYPE_DEFAULT_ELBOW_PARAM = -209,
        RBS_CURVETYPE_DEFAULT_TEE_PARAM = -210,
        RBS_CURVETYPE_DEFAULT_HORIZONTAL_BEND_PARAM = -211,
    }

    public enum BuiltInParameterGroup
    {
        INVALID = -1,
        PG_DATA = -301,
        PG_IDENTITY_DATA = -302,
        PG_GEOMETRY = -303,
        PG_ELECTRICAL = -304,
    }

    internal static class CategoryNames
    {
        private static readonly Dictionary<BuiltInCategory, string> Names = new Dictionary<BuiltInCategory, string>
        {
            { BuiltInCategory.OST_GenericModel, "Generic Models" },
            { BuiltInCategory.OST_Lines, "Lines" },
            { BuiltInCategory.OST_Levels, "Levels" },
            { BuiltInCategory.OST_Views, "Views" },
            { BuiltInCategory.OST_ElectricalEquipment, "Electrical Equipment" },
            { BuiltInCategory.OST_CableTray, "Cable Trays" },
            { BuiltInCategory.OST_Conduit, "Conduits" },
            { BuiltInCategory.OST_CableTrayFitting, "Cable Tray Fittings" },
            { BuiltInCategory.OST_ConduitFitting, "Conduit Fittings" },
        };

        public static string NameOf(BuiltInCategory category)
        {
            return Names.TryGetValue(category, out string name) ? name : category.ToString();
        }
    }

    internal static class BuiltInParameterNames
    {
        private static readonly Dictionary<BuiltInParameter, string> Names = new Dictionary<BuiltInParameter, string>
        {
            { BuiltInParameter.ALL_MODEL_DESCRIPTION, "Description" },
            { BuiltInParameter.FAMILY_ALWAYS_VERTICAL, "Always vertical" },
            { BuiltInParameter.ELEC_RACEWAY_BOTTOM_OFFSET, "Bottom Elevation" },
            { BuiltInParameter.RBS_OFFSET_PARAM, "Offset" },
            { BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM, "Width" },
            { BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM, "Height" },
            { BuiltInParameter.RBS_CABLETRAYFITTING_WIDTH_PARAM, "Tray Width" },
            { BuiltInParameter.RBS_CABLETRAYFITTING_HEIGHT_PARAM, "Tray Height" },
            { BuiltInParameter.RBS_CURVETYPE_DEFAULT_ELBOW_PARAM, "Vertical Outside Bend" },
            { BuiltInParameter.RBS_CURVETYPE_DEFAULT_TEE_PARAM, "Tee" },
            { BuiltInParameter.RBS_CURVETYPE_DEFAULT_HORIZONTAL_BEND_PARAM, "Horizontal Bend" },
        };

        public static string NameOf(BuiltInParameter parameter)
        {
            return Names.TryGetValue(parameter, out string name) ? name : parameter.ToString();
        }
    }
}
