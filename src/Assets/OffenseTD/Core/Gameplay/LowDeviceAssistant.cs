using System.Collections;
using System.Collections.Generic;
using MirzaBeig.ParticleSystems;
using UmbraEvolution;
using UnityEngine;
using Assets.OffenseTD.Core.Managers;

namespace Assets.OffenseTD.Core.Gameplay
{
    /// <summary>
    /// This class is only a helper for low end devices
    /// Normal devices will not be affected by it
    /// Set each inspector parameter to fit the requirements of the device
    /// </summary>
    public class LowDeviceAssistant : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. If several instances exist, the last one to wake is kept.
        /// </summary>
        public static LowDeviceAssistant instance;
        public Light LightSource;
        public Transform LightHolder;

        /// <summary>
        /// The numerical equivalent of device hardware specs
        /// </summary>
        private int _qualityLevel;

        /// <summary>
        /// This is the class that handles distance culling
        /// </summary>
        public PerLayerCulling LayerCulling;
        public Camera Cam;
        public FPSCounter Fps;
        public GameObject[] Storms;
        //This is the array of lights that get disabled first, inside their parent holder
        private Light[] _lights;

        /// <summary>
        /// These flags are not read by this class's code.
        /// </summary>
        [Header("Show Low End")]
        public bool EnableLowEnd;
        [Header("Show High End")]
        public bool EnableHighEnd;

        /// <summary>
        /// Resolution forced in Start. The 800x450 default is 16:9.
        /// </summary>
        public int xx = 800;
        public int yy = 450;

        #region Culling Parameters

        //These are the values for culling the geometry on the map, for each device cast
        //This is for Low Spec Devices, this does not bother the normal ones
        [Header("Low End Devices")]
        [ConditionalHide("EnableLowEnd", true)]
        public float LCryNoTac = 33f;
        [ConditionalHide("EnableLowEnd", true)]
        public float LCryTac = 48f;
        [ConditionalHide("EnableLowEnd", true)]
        public float LRockNoTac = 34f;
        [ConditionalHide("EnableLowEnd", true)]
        public float LRockTac = 52f;
        [ConditionalHide("EnableLowEnd", true)]
        public float LTreeNoTac = 29f;
        [ConditionalHide("EnableLowEnd", true)]
        public float LTreeTac = 48f;
        [ConditionalHide("EnableLowEnd", true)]
        public float LGroundNoTac = 36f;
        [ConditionalHide("EnableLowEnd", true)]
        public float LGroundTac = 55f;
        [ConditionalHide("EnableLowEnd", true)]
        public float LObjNoTac = 32f;
        [ConditionalHide("EnableLowEnd", true)]
        public float LObjTac = 48f;

        //These are the values for culling the geometry on the map, for each device cast
        //This is for High Spec Devices
        [Space(10)]
        [Header("High End Devices")]
        [ConditionalHide("EnableHighEnd", true)]
        public float HCryNoTac = 36f;
        [ConditionalHide("EnableHighEnd", true)]
        public float HCryTac = 52f;
        [ConditionalHide("EnableHighEnd", true)]
        public float HRockNoTac = 36f;
        [ConditionalHide("EnableHighEnd", true)]
        public float HRockTac = 54f;
        [ConditionalHide("EnableHighEnd", true)]
        public float HTreeNoTac = 31f;
        [ConditionalHide("EnableHighEnd", true)]
        public float HTreeTac = 50f;
        [ConditionalHide("EnableHighEnd", true)]
        public float HGroundNoTac = 38f;
        [ConditionalHide("EnableHighEnd", true)]
        public float HGroundTac = 57f;
        [ConditionalHide("EnableHighEnd", true)]
        public float HObjNoTac = 36f;
        [ConditionalHide("EnableHighEnd", true)]
        public float HObjTac = 52f;

        #endregion

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// We need to only change some parameters if its a weak device
        /// </summary>
        private void Start()
        {
            // These two lines run on every device, whatever its quality level.
            Screen.SetResolution(xx, yy, true);
            // Fixes the camera to 16:9 (16 / 9 = 1.7777778) whatever the real screen shape is.
            Cam.aspect = 1.7777778f;

            _qualityLevel = QualitySettings.GetQualityLevel();

            // Only lights on active children are collected.
            if (LightHolder != null) { _lights = LightHolder.GetComponentsInChildren<Light>(); }

            // Low-end lights start off, and EnableLights only acts at level 2 and above, so they
            // stay off.
            if (_qualityLevel < 2 && _lights != null)
            {
                //Now the lights if any
                for (int i = 0; i < _lights.Length; i++)
                {
                    _lights[i].enabled = false;
                }
            }

            StartCoroutine(CheckFrames());
        }

        //These 2 methods will change some basic graphics parameters at runtime pr mission start
        //The game runs in tactical mode or non-tactical mode, on each
        //device we have different distances to reduce the graphics a bit for low end devices
        public void ReduceCullingLevels(bool tactical)
        {
            if (_qualityLevel < 2)
            {
                LightSource.shadows = LightShadows.None;
                
                for (int i = 0; i < LayerCulling.layerCullInfos.Length; i++ )
                {
                    // Layers are matched by name, and layers with other names keep their current
                    // distance. Tactical mode picks the longer distance, e.g. Crystals 33 or 48 on
                    // low end.
                    switch (LayerCulling.layerCullInfos[i].layerName)
                    {
                        case "Crystals":
                            LayerCulling.layerCullInfos[i].cullDistance = tactical == false? LCryNoTac:LCryTac;
                            break;

                        case "Rocks":
                            LayerCulling.layerCullInfos[i].cullDistance = tactical == false ? LRockNoTac : LRockTac;
                            break;

                        case "Trees":
                            LayerCulling.layerCullInfos[i].cullDistance = tactical == false ? LTreeNoTac : LTreeTac;
                            break;

                        case "Ground":
                            LayerCulling.layerCullInfos[i].cullDistance = tactical == false ? LGroundNoTac : LGroundTac;
                            break;

                        case "Objects":
                            LayerCulling.layerCullInfos[i].cullDistance = tactical == false ? LObjNoTac : LObjTac;
                            break;
                    }
                } 
            }
            //High end devices have different distance values
            else
            {
                // Shadows are only changed here, so they stay as the scene set them until this is
                // called.
                LightSource.shadows = LightShadows.Hard;
                
                for (int i = 0; i < LayerCulling.layerCullInfos.Length; i++)
                {
                    switch (LayerCulling.layerCullInfos[i].layerName)
                    {
                        case "Crystals":
                            LayerCulling.layerCullInfos[i].cullDistance = tactical == false ? HCryNoTac : HCryTac;
                            break;

                        case "Rocks":
                            LayerCulling.layerCullInfos[i].cullDistance = tactical == false ? HRockNoTac : HRockTac;
                            break;

                        case "Trees":
                            LayerCulling.layerCullInfos[i].cullDistance = tactical == false ? HTreeNoTac : HTreeTac;
                            break;

                        case "Ground":
                            LayerCulling.layerCullInfos[i].cullDistance = tactical == false ? HGroundNoTac : HGroundTac;
                            break;

                        case "Objects":
                            LayerCulling.layerCullInfos[i].cullDistance = tactical == false ? HObjNoTac : HObjTac;
                            break;
                    }
                }                
            }
        }

        /// <summary>
        /// Does nothing on low end or when there is no LightHolder.
        /// </summary>
        public void EnableLights()
        {
            //This applies to high end devices only
            if (_qualityLevel > 1 && _lights != null)
            {
                //Now the lights if any
                for (int i = 0; i < _lights.Length; i++)
                {
                    _lights[i].enabled = true;
                }
            }
        }

        /// <summary>
        /// Some devices, even if they're technically low end,
        /// Do not really need this, so we switch it off only if the FPS
        /// values go low, so we don't disable it on high end devices that don't need it
        /// </summary>
        /// <returns></returns>
        private IEnumerator CheckFrames()
        {
            // The frame rate is measured once, 15 seconds in, to let it settle, and is never
            // checked again.
            yield return new WaitForSeconds(15);

            // Below 30 fps the storms stop, above 30 they play, and at exactly 30 they are left as
            // they are. Each Storms entry needs a ParticleSystems component.
            if(Storms != null && Fps != null && Fps.FpsCurrent < 30)
            {
                for (int i = 0; i < Storms.Length; i++)
                {
                    Storms[i].GetComponent<ParticleSystems>().stop();
                }                
            }
            else if (Storms != null && Fps != null && Fps.FpsCurrent > 30)
            {
                for (int i = 0; i < Storms.Length; i++)
                {
                    Storms[i].GetComponent<ParticleSystems>().play();
                }
            }
        }
    }
}
