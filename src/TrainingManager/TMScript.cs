using System;
using System.Xml.Serialization;

namespace TrainingManager
{
    /// <summary>
    /// A script of the exercise: the file it is kept in.
    /// </summary>
    [Serializable]
    public class TMScript
    {
        [XmlAttribute("folder")]
        public string Folder { get; set; }

        [XmlAttribute("fileName")]
        public string FileName { get; set; }
    }
}
