/*
 * Empty base that groups scenery assets under ConfigurableSetting.
 */
using UnityEngine;

namespace TellaDor.Services.SceneryService
{ 
    public class ScenerySetting : ConfigurableSetting
    {
    }
}
