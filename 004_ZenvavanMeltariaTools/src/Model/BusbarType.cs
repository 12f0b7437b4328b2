namespace Zenvavan.Meltaria.Tools.Model
{
    /// <summary>
    /// Explicit values group the kinds by hundreds: 1xx blocks and straight sections, 2xx angles,
    /// 3xx tees and crosses, 4xx offsets and combinations, 5xx flanged boxes, 6xx bypass boxes and
    /// covers, 7xx switchboards.
    /// </summary>
    public enum BusbarType
    {
        /// <summary>
        /// Values may be stored or compared as numbers, so existing ones should not be renumbered.
        /// </summary>
        DockingBlock = 101,
        EndCap = 102,
        DockingBlockBoltOn = 103,

        Straight = 110,
        FlangeStraight = 115,
        StraightPowerBox = 120,
        CableBlock = 121,
        StraightPlugIn_1 = 130,
        StraightPlugIn_11 = 131,
        StraightPlugIn_2 = 132,
        StraightPlugIn_22 = 133,
        StraightPlugIn_3 = 134,

        StraightPlugIn_33 = 135,

        StraightPlugIn_4 = 136,

        StraightPlugIn_44 = 137,
        /// <summary>
        /// Numbering skips 152 between the plug-on variants.
        /// </summary>
        StraightPlugOn_1 = 150,
        StraightPlugOn_2 = 151,
        StraightPlugOn_22 = 153,
        StraightTransformerVertical_1 = 160,
        StraightTransformerVertical_2 = 161,
        StraightTransformerHorisontal_3 = 162,
        StraightTransformerHorisontal_4 = 163,
        StraightCentralConnection = 170,
        StraightCompensation = 180,
        StraightNeutralTransposition = 181,
        StraightPhaseTransposition = 182,
        StraightDenomination = 183,
        StraightRegulate = 184,

        /// <summary>
        /// The name reads as a change from IP 55 to IP 68 protection, matching values in
        /// ProtectionType.
        /// </summary>
        Straight_55_to_68 = 185,

        AngleVertical = 210,
        AngleVerticalDegree = 211,
        AngleHorisontal = 221,
        AngleHorisontalDegree = 222,
        TVertical = 310,
        THorisontal = 321,
        XVertical = 330,
        XHorisontal = 331,
        ZVertical = 410,
        ZHorisontal = 420,
        KombiRight = 431,
        KombiLeft = 433,

        #region фланцевая ответвительная коробка без распадра

        /// <summary>
        /// Flanged variants reuse the 5xx range, and each has a counterpart among the plain angle,
        /// tee, offset and combination kinds.
        /// </summary>
        FlangeAngleVertical = 520,
        FlangeAngleHorisontal = 523,
        FlangeTVertical = 530,
        FlangeTHorisontal = 533,
        FlangeZVertical = 540,
        FlangeZHorisontal = 543,
        FlangeKombiRightVertical = 561,
        FlangeKombiLeftVertical = 563,
        FlangeKombiRightHorisontal = 571,
        FlangeKombiLeftHorisontal = 573,

        #endregion фланцевая ответвительная коробка без распадра

        BypassPlugInBox1 = 610,
        BypassPlugOnBox = 630,
        CoverTransformer1 = 680,
        CoverFlange1 = 681,

        SwitchboardACB_Up = 710,

        SwitchboardSwitchDisconnector_Up = 711,
        SwitchboardCableSwitch_Up = 712,
        SwitchboardACB_Down = 713,
        SwitchboardSwitchDisconnector_Down = 714,

        SwitchboardCableSwitch_Down = 715,
    }
}
