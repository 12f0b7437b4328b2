// Stand-in for Revit's RevitAPI.dll: the built-in category, parameter and parameter-group enums the add-in
// names. The numeric values are the stand-in's own, except the two categories that the add-in compares
// with Revit's numbers (010 AppJoin). Written for this project from its callers; not Autodesk code.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Lines = -102,
        OST_Levels = -103,
        OST_Views = -104,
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
        RBS_CURVETYPE_DEFAULT_ELBOW_PARAM = -209,
        RBS_CURVETYPE_DEFAULT_TEE_PARAM = -210,
        RBS_CURVETYPE_DEFAULT_HORIZONTAL_BEND_PARAM = -211,
    }

    public enum BuiltInParameterGroup
    {
        PG_DATA = -301,
        PG_IDENTITY_DATA = -302,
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
