/*
 * Handles switchboard busbars without moving geometry. Order toggles Neutral, and Rotate steps two
 * integer parameters, Neutral and RotateSwitchboard, through a fixed cycle.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.RotateUnit
{
    public class SwitchboardBusbar : UnitBusbar
    {
        public SwitchboardBusbar(FamilyInstance current) : base(current){}

        /// <summary>
        ///     Порядок пофазности
        /// </summary>
        public override void Order(IRepository repo)
        {
            // 1 becomes 0, and anything else becomes 1.
            var neutral = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid);
            var valueParam = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid);
            valueParam.Set(neutral.AsInteger() == 1 ? 0 : 1);
        }


        /// <summary>
        ///     переворот шинопровода
        /// </summary>
        public override void Rotate(IRepository repo)
        {
            var neutral = currentBusbar.get_Parameter(M_ParameterSet.Neutral.Guid);
            var valueParam = currentBusbar.get_Parameter(M_ParameterSet.RotateSwitchboard.Guid);

            var valueNeutral = neutral.AsInteger();
            var value = valueParam.AsInteger();
            
            // Written as (Neutral, RotateSwitchboard), the cycle is (0,0) → (0,1) → (1,0) → (1,1)
            // → (0,0), so four calls restore the start. A pair with any value outside 0 and 1
            // matches no branch and is left unchanged.
            if ((valueNeutral == 0) && (value == 0))
            {
                valueParam.Set(0);
                valueParam.Set(1);
            }
            else if ((valueNeutral == 0) && (value == 1))
            {
                neutral.Set(1);
                valueParam.Set(0);
            }
            else if((valueNeutral == 1) && (value == 0))
            {
                neutral.Set(1);
                valueParam.Set(1);
            }
            else if ((valueNeutral == 1) && (value == 1))
            {
                neutral.Set(0);
                valueParam.Set(0);
            }
        }
    }
}
