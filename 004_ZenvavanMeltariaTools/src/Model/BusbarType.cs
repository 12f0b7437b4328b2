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

        #region другие имена тех же видов

        _102 = EndCap,
        _103 = DockingBlockBoltOn,
        _161 = StraightTransformerVertical_2,
        _163 = StraightTransformerHorisontal_4,
        _210 = AngleVertical,
        _221 = AngleHorisontal,
        _310 = TVertical,
        _321 = THorisontal,
        _410 = ZVertical,
        _420 = ZHorisontal,
        _431 = KombiRight,
        _433 = KombiLeft,
        _520 = FlangeAngleVertical,
        _523 = FlangeAngleHorisontal,
        _530 = FlangeTVertical,
        _533 = FlangeTHorisontal,
        _540 = FlangeZVertical,
        _543 = FlangeZHorisontal,
        _561 = FlangeKombiRightVertical,
        _563 = FlangeKombiLeftVertical,
        _571 = FlangeKombiRightHorisontal,
        _573 = FlangeKombiLeftHorisontal,
        _710 = SwitchboardACB_Up,
        _711 = SwitchboardSwitchDisconnector_Up,
        _712 = SwitchboardCableSwitch_Up,
        _713 = SwitchboardACB_Down,
        _714 = SwitchboardSwitchDisconnector_Down,
        _715 = SwitchboardCableSwitch_Down,

        BusBar = Straight,
        /// <summary>
        /// A stand-alone docking block, as the bolt-on block is placed on its own.
        /// </summary>
        DockingBlockSpec = DockingBlockBoltOn,
        StartSection55Flange = FlangeStraight,
        CableInput55 = CableBlock,
        PlugWithBoxBusbar55_1 = StraightPlugIn_1,
        PlugWithBoxBusbar55_11 = StraightPlugIn_11,
        PlugWithBoxBusbar55_2 = StraightPlugIn_2,
        PlugWithBoxBusbar55_22 = StraightPlugIn_22,
        PlugWithBoxBusbar55_3 = StraightPlugIn_3,
        PlugWithBoxBusbar55_33 = StraightPlugIn_33,
        PlugWithBoxBusbar55_4 = StraightPlugIn_4,
        PlugWithBoxBusbar55_44 = StraightPlugIn_44,
        BP160 = StraightTransformerVertical_1,
        BP161 = StraightTransformerVertical_2,
        TemperatureFilmSection = StraightCompensation,
        TransitionNeutronSection = StraightNeutralTransposition,
        TransitionPhaseSection = StraightPhaseTransposition,
        DownSection = StraightDenomination,
        TransitionSectionAdjustable = StraightRegulate,
        AdaptiveSectionIP56_68 = Straight_55_to_68,
        /// <summary>
        /// No line of the code ties the sectioning block to a kind above, so it takes a free value
        /// of the straight sections' range, after the other special sections.
        /// </summary>
        BlockSectioning55 = 186,

        /// <summary>
        /// The two bends of a line laid flat and on edge: the line dialog sets the first as the
        /// tray's horizontal bend and the second as its elbow, and on edge the two angles swap roles.
        /// </summary>
        Type12_Flat_200 = AngleHorisontal,
        Type12_Flat_300 = AngleVertical,
        Type10_Inverted_200 = AngleVertical,
        Type10_Inverted_300 = AngleHorisontal,
        Angle = AngleHorisontal,
        AngleVert = AngleVertical,
        AngleSection55Std = AngleHorisontal,
        AngleSection55Swivel = AngleHorisontalDegree,
        Tee = THorisontal,
        TeeVert = TVertical,
        TeeSection55 = THorisontal,
        CrossSection55 = XHorisontal,
        AngleDoubleSection68 = ZHorisontal,
        AngleCombinedPSection55 = KombiRight,
        AngleCombinedLSection55 = KombiLeft,
        Kombi_Right_300A = KombiRight,
        Kombi_Left_300A = KombiLeft,

        StartSection55FlangeV = FlangeAngleVertical,
        StartSection55FlangeH = FlangeAngleHorisontal,
        Фланец_Правый_Вертикальный_300A = FlangeKombiRightVertical,
        Фланец_Левый_Вертикальный_300A = FlangeKombiLeftVertical,
        Фланец_Правый_Горизонтальный_300A = FlangeKombiRightHorisontal,
        Фланец_Левый_Горизонтальный_300A = FlangeKombiLeftHorisontal,
        /// <summary>
        /// The kinds a flanged combination turns into after a quarter turn: vertical becomes
        /// horizontal and back, as the rotate units swap them.
        /// </summary>
        t875_Right = FlangeKombiRightHorisontal,
        t875_Left = FlangeKombiLeftHorisontal,
        t1036_Right = FlangeKombiRightVertical,
        t1036_Left = FlangeKombiLeftVertical,

        BoxBusbar55In = BypassPlugInBox1,
        BoxBusbar55On = BypassPlugOnBox,
        BP680 = CoverTransformer1,
        CoverFlange55 = CoverFlange1,
        /// <summary>
        /// Connecting never copies a line name across this kind. No line of the code ties it to a
        /// kind above; it takes a free value of the boxes' range, outside the 610, 630 and 680 groups.
        /// </summary>
        RRLMN = 650,

        #endregion другие имена тех же видов
    }
}
