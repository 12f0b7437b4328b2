/*
 * Holds one busbar line's settings as a data contract, and a list of these is read from the
 * project document under this class's Guid.
 */
using System;
using System.Runtime.Serialization;

namespace Zenvavan.Meltaria.Tools.Model
{
    [DataContract]
    public class BusbarLine
    {
        /// <summary>
        /// The property parses the same constant on each access, so every read yields an equal
        /// Guid.
        /// </summary>
        public static Guid Guid => Guid.Parse("95559A45-6EAE-47F7-9AB0-926B8D96C8D5");
        [DataMember]
        public string LineName { get; set; }
        [DataMember]
        public SerialType SerialType { get; set; }
        [DataMember]
        public ProtectionType ProtectionType { get; set; }
        [DataMember]
        public AmperageType AmperageType { get; set; }
        [DataMember]
        public ConfigType ConfigType { get; set; }
        [DataMember]
        public MaterialType MaterialType { get; set; }
        [DataMember]
        public PositionType PositionType { get; set; }
    }
}
