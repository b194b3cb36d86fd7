using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RouteCreator;

namespace TrainingManager
{
    /// <summary>
    /// The training-manager part of an exercise: its free routes and the scripts it runs. Saved and
    /// loaded as XML; each route writes and reads itself (FreeRouteController is IXmlSerializable).
    /// </summary>
    [Serializable]
    public class TrainingManagerExercise
    {
        [XmlArray("freeRoutes")]
        [XmlArrayItem("freeRoute")]
        public List<FreeRouteController> FreeRoutes { get; set; } = new List<FreeRouteController>();

        [XmlArray("runtimeScripts")]
        [XmlArrayItem("script")]
        public TMScriptList RuntimeScripts { get; set; } = new TMScriptList();
    }
}
