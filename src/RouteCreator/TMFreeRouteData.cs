/*
 * Serializable data for one free route. Identity, prefab, character transform, path type, initial
 * speed, loop flag and scripts go to XML. The live node list is XML-ignored and its settings are
 * written through nodeSettingsSerializable instead. The parameterless constructor is the one XML
 * deserialization needs. The other constructor names the route FreeRoute_<id> and makes it curved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;

namespace RouteCreator
{
    [System.Serializable]
    public class TMFreeRouteData : ICustomArrayProvidable
    {
        public enum FreeRouteType
        {
            straight,
            curved
        }

        public TMFreeRouteData(Vector3 initPos, int routeId)
        {
            id = routeId;
            name = String.Format("FreeRoute_{0}", routeId);
            straightOrCurved = FreeRouteType.curved;
        }

        /// <summary>
        /// Used for serialization.
        /// </summary>
        public TMFreeRouteData()
        {
            _nodeSettingsSerializable = new List<FreeRouteNode.Settings>();
        }

        /// <summary>
        /// Backing list for the XML nodes array. It stays null after the route constructor and is
        /// set by the parameterless constructor or the setter.
        /// </summary>
        private List<FreeRouteNode.Settings> _nodeSettingsSerializable;

        [XmlArray("scripts")]
        [XmlArrayItem("script", Type = typeof(TrainingManager.TMScript))]
        public List<TrainingManager.TMScript> Scripts { get; set; } = new List<TrainingManager.TMScript>();
        [XmlIgnore]
        public CustomList<FreeRouteNode> nodes = new CustomList<FreeRouteNode>();
        [XmlAttribute("id")]
        public int id { get; set; }
        [XmlAttribute("name")]
        public string name { get; set; }
        [XmlAttribute("prefab")]
        public string prefab { get; set; }

        [XmlArray("nodes")]
        [XmlArrayItem("node", Type = typeof(FreeRouteNode.Settings))]
        public List<FreeRouteNode.Settings> nodeSettingsSerializable
        {
            // When the backing list is null, a fresh copy of the node settings is returned without
            // being stored. Otherwise the list is overwritten from nodes whenever their settings
            // are non-null, so values given through the setter survive only while nodes has none.
            get
            {
                if (ObjectUtil.IsNull(_nodeSettingsSerializable))
                {
                    return nodes.nodeSettings.ToList();
                }
                if (ObjectUtil.IsNotNull(nodes.nodeSettings))
                {
                    _nodeSettingsSerializable = nodes.nodeSettings.ToList();
                }
                return _nodeSettingsSerializable;
            }
            set
            {
                _nodeSettingsSerializable = value;
            }
        }

        [XmlElement("characterPosition")]
        public Vector3 characterPosition { get; set; }

        [XmlElement("characterRotation")]
        public Vector3 characterRotation { get; set; }

        [XmlElement("characterScale")]
        public Vector3 characterScale { get; set; }

        [XmlElement("straightOrCurved")]
        public FreeRouteType straightOrCurved { get; set; }

        [XmlElement("initialSpeedInKmh")]
        public float initialSpeed { get; set; }

        [XmlElement("loop")]
        public bool loop { get; set; }

        /// <summary>
        /// Read straight from the node list on each access and never written to XML.
        /// </summary>
        [XmlIgnore]
        public Transform[] controlPath
        {
            get
            {
                return nodes.controlPath;
            }
        }

        [XmlIgnore]
        public Transform[] lineRendererPath
        {
            get
            {
                return nodes.lineRendererPath;
            }
        }

        [XmlIgnore]
        public IEnumerable<FreeRouteNode.Settings> nodeSettings
        {
            get
            {
                return nodes.nodeSettings;
            }
        }
    }
}
