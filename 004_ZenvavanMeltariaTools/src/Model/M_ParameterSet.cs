/*
 * Names the shared parameters of the busbar families by Guid, which is what get_Parameter looks
 * them up by; the Name strings are their display names. Each property is expression-bodied, so
 * every read builds a new ME_Parameter and parses its Guid again. Two reads therefore give
 * different objects, so compare them by Guid. Changing one instance's fields affects no other
 * read.
 */
using System;

namespace Zenvavan.Meltaria.Tools.Model
{
    public static class M_ParameterSet
    {
        /// <summary>
        /// Read from the family type, not the instance. Its presence marks a busbar fitting during
        /// connector walks, and an integer value whose remainder modulo 600 is below 100 marks a
        /// branch box; for example, 630 gives 30.
        /// </summary>
        public static ME_Parameter BusbarType => new ME_Parameter()
        {
            Guid = Guid.Parse("ce34b0a2-b54b-4188-a968-28f54e722cdd"),
            Name = "M_BusbarType",
        };

        public static ME_Parameter ModelType => new ME_Parameter()
        {
            Guid = Guid.Parse("df129356-636d-42d8-9e6c-dcde9cc25335"),
            Name = "M_Модель",
        };

        public static ME_Parameter ME_GuidType => new ME_Parameter()
        {
            Guid = Guid.Parse("21dd8d6d-1e33-43a6-8655-7ed0a482b7e7"),
            Name = "M_Guid",
        };

        public static ME_Parameter Timestamp => new ME_Parameter()
        {
            Guid = Guid.Parse("6002f3d2-0034-4109-96ff-5fcaa702d7c8"),
            Name = "M_Timestamp",
        };

        /// <summary>
        /// Holds the protection code as an integer equal to the ProtectionType value, so IP54 is
        /// stored as 54.
        /// </summary>
        public static ME_Parameter IpType => new ME_Parameter()
        {
            Guid = Guid.Parse("2c1f398b-8c79-4e2a-b881-c14166b6dba2"),
            Name = "M_Степень защиты",
        };

        public static ME_Parameter Name => new ME_Parameter()
        {
            Guid = Guid.Parse("e55f007d-1325-40ed-b5a6-643a3f972407"),
            Name = "M_Наименование",
        };

        /// <summary>
        /// Holds the AmperageType integer, the current in amperes, as a double.
        /// </summary>
        public static ME_Parameter Amperage => new ME_Parameter()
        {
            Guid = Guid.Parse("18610f95-347b-4aa3-8fd4-dab244f0fc53"),
            Name = "M_Ток",
        };

        public static ME_Parameter Amperage2 => new ME_Parameter()
        {
            Guid = Guid.Parse("49bf422d-7f14-4159-b1db-9cf75540042b"),
            Name = "M_Ток 2",
        };

        public static ME_Parameter LenghtCommon => new ME_Parameter()
        {
            Guid = Guid.Parse("a32b75bf-6840-4c68-a235-8954a1814d44"),
            Name = "M_Длина общая",
        };

        public static ME_Parameter Width => new ME_Parameter()
        {
            Guid = Guid.Parse("53fe4853-5d3c-4315-93d2-ea42654a14a1"),
            Name = "M_Ширина",
        };

        /// <summary>
        /// A string instance parameter. An empty value makes the connector walk pass the fitting
        /// by, and the selection check rejects blank or whitespace-only values.
        /// SetParametersToBusbar writes it without a null check.
        /// </summary>
        public static ME_Parameter LineName => new ME_Parameter()
        {
            Guid = Guid.Parse("cf6467b0-767a-4405-acb5-b33d80d940ec"),
            Name = "M_Наименование линии"
        };

        public static ME_Parameter Neutral => new ME_Parameter()
        {
            Guid = Guid.Parse("249afa1b-62e4-44f6-bbc4-48bc1a732433"),
            Name = "M_Нейтраль сменить"
        };

        public static ME_Parameter Rotated => new ME_Parameter()
        {
            Guid = Guid.Parse("02f6cd8e-6bc3-4810-b2bf-a9ac9d088da6"),
            Name = "M_Rotated"
        };

        public static ME_Parameter RotateSwitchboard => new ME_Parameter()
        {
            Guid = Guid.Parse("77f32ff3-43d0-4b89-984e-49bea4eda787"),
            Name = "M_Выводы повернуть"
        };

        public static ME_Parameter RePhase => new ME_Parameter()
        {
            Guid = Guid.Parse("5f6d2efd-d4fb-4c9e-8009-3ffffcfaa896"),
            Name = "M_Сменить фазы"
        };

        public static ME_Parameter Length => new ME_Parameter()
        {
            Guid = Guid.Parse("70a6e86e-cc07-43c5-a4b5-e688aa0b8ef3"),
            Name = "M_Length"
        };

        /// <summary>
        /// Guid.Parse ignores case, so the upper-case literals used here and for B to Ds parse the
        /// same way as the lower-case ones.
        /// </summary>
        public static ME_Parameter A => new ME_Parameter()
        {
            Guid = Guid.Parse("57970B01-E863-410C-B6FE-CF2B2268D1C9"),
            Name = "M_A"
        };

        public static ME_Parameter B => new ME_Parameter()
        {
            Guid = Guid.Parse("FB045DA6-7687-4DCB-90C6-EEDDEABB660D"),
            Name = "M_B"
        };

        public static ME_Parameter C => new ME_Parameter()
        {
            Guid = Guid.Parse("97D3A15C-56E3-4098-BB76-2EF910B4BDEF"),
            Name = "M_C"
        };

        public static ME_Parameter D => new ME_Parameter()
        {
            Guid = Guid.Parse("1BE5B592-BA51-4455-943D-15B95C7C1264"),
            Name = "M_D"
        };

        public static ME_Parameter IsSpecial => new ME_Parameter()
        {
            Guid = Guid.Parse("59396de7-5ade-4bc1-b17c-ff20e542ad85"),
            Name = "M_Спец. исполнение"
        };

        public static ME_Parameter As => new ME_Parameter()
        {
            Guid = Guid.Parse("F74ADC71-A957-4ADA-B103-7F4A3CE9EED2"),
            Name = "M_A специальный"
        };

        public static ME_Parameter Bs => new ME_Parameter()
        {
            Guid = Guid.Parse("538A3AFC-8FD1-419E-9828-D576440AF12A"),
            Name = "M_B специальный"
        };

        public static ME_Parameter Cs => new ME_Parameter()
        {
            Guid = Guid.Parse("C81F013E-14F7-43C2-84E8-22FC76A31554"),
            Name = "M_C специальный"
        };

        public static ME_Parameter Ds => new ME_Parameter()
        {
            Guid = Guid.Parse("824A126A-F58B-46BC-8568-51A9887C5060"),
            Name = "M_D специальный"
        };

        public static ME_Parameter Height => new ME_Parameter()
        {
            Guid = Guid.Parse("cc3e7407-b598-458e-9f5f-72593845758d"),
            Name = "M_Высота"
        };

        public static ME_Parameter Height2 => new ME_Parameter()
        {
            Guid = Guid.Parse("c1a4b09a-2bbb-4da3-a7f7-33f849209136"),
            Name = "M_Высота 2"
        };

        public static ME_Parameter Articul => new ME_Parameter()
        {
            Guid = Guid.Parse("daa79176-10e3-44a5-8440-c78e6fdea415"),
            Name = "M_Артикул"
        };

        public static ME_Parameter MaterialType => new ME_Parameter()
        {
            Guid = Guid.Parse("f2cd67c5-0f5d-412c-9d83-9383cfec1b30"),
            Name = "M_MaterialType"
        };

        public static ME_Parameter SerialType => new ME_Parameter()
        {
            Guid = Guid.Parse("100684ef-ea05-47eb-82b5-92f90e2d014a"),
            Name = "M_SerialType"
        };

        /// <summary>
        /// A flag written as 1 for the cast series and 0 otherwise. The aliases Cast, Type1000, M90
        /// and _120 share the cast value and also give 1.
        /// </summary>
        public static ME_Parameter CastBusbar => new ME_Parameter()
        {
            Guid = Guid.Parse("32a6eb9d-994d-4546-a9df-36f0e1a8bae8"),
            Name = "M_Литой шинопровод"
        };

        /// <summary>
        /// A flag written as 1 for Copper, which Каштановый aliases, and 0 for Aluminium and its
        /// aliases.
        /// </summary>
        public static ME_Parameter Copper => new ME_Parameter()
        {
            Guid = Guid.Parse("57dcc17e-d39c-4434-877e-3b3ee64b56e2"),
            Name = "M_Медный проводник"
        };

        public static ME_Parameter DockingMonoblock_1 => new ME_Parameter()
        {
            Guid = Guid.Parse("cfbd89be-1fc1-456c-b8d5-2969fe70a2f0"),
            Name = "M_Соединительный блок 1"
        };

        public static ME_Parameter DockingMonoblock_2 => new ME_Parameter()
        {
            Guid = Guid.Parse("9c20650f-28e0-4103-a28c-d2dea5032cd6"),
            Name = "M_Соединительный блок 2"
        };

        public static ME_Parameter DockingMonoblock_3 => new ME_Parameter()
        {
            Guid = Guid.Parse("dee1389e-b1fd-4a96-a884-3e29a7500987"),
            Name = "M_Соединительный блок 3"
        };

        public static ME_Parameter DockingMonoblock_4 => new ME_Parameter()
        {
            Guid = Guid.Parse("f449fc80-0916-4dfc-b355-1353a3e8ac07"),
            Name = "M_Соединительный блок 4"
        };

        public static ME_Parameter AngleRotate => new ME_Parameter()
        {
            Guid = Guid.Parse("5c43bb4c-4342-4ec9-b529-3dc81a2ae34f"),
            Name = "M_Угол поворота"
        };
    }
}
