using Zenvavan.Meltaria.Tools;
using Zenvavan.Service;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight;

namespace Zenvavan.Meltaria.Tools.BusbarSet.Model
{
    /// <summary>
    /// Fitting kinds in two size series: the six 5.5 kinds first (values 0 to 5), then the four 6.8
    /// kinds (6 to 9), with no start/end or box kind in 6.8. Values follow declaration order, so
    /// inserting or reordering members changes the numbers of every later member.
    /// </summary>
    public enum SetType
    {
        /// <summary>
        /// 角弯5.5
        /// </summary>
        Angle55,
        /// <summary>
        /// 始末端5.5
        /// </summary>
        PlugIn55,
        /// <summary>
        /// 封闭母线盒5.5
        /// </summary>
        Box55,
        /// <summary>
        /// 悬挂法兰5.5
        /// </summary>
        Flange55,
        /// <summary>
        /// 特殊母线5.5
        /// </summary>
        Spec55,
        /// <summary>
        /// 变-母线过渡5.5
        /// </summary>
        Trans55,

        /// <summary>
        /// 角弯6.8
        /// </summary>
        Angle68,
        /// <summary>
        /// 悬挂法兰6.8
        /// </summary>
        Flange68,
        /// <summary>
        /// 特殊母线6.8
        /// </summary>
        Spec68,
        /// <summary>
        /// 变-母线过渡6.8
        /// </summary>
        Trans68,
    }
}
