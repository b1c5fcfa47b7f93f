/*
 * Keeps Unity's graphics quality settings, the saved player profile in PlayerData.Data and a panel
 * of toggle-style buttons in step with one another. On Start the profile is loaded, and one of two
 * paths runs. The full pass (Initialize) applies the saved quality level, pushes the saved
 * per-setting values when the level is 4, and recolours every button group. The soft pass
 * (SoftInitialize) only applies the level, fixed preset shadow values and the color-grading flag.
 * The public Change methods are UI entry points: ChangeQualitySettings picks a preset, and each
 * per-setting method first forces level 4, recolours its group, writes the value to
 * QualitySettings and stores it in the profile; only ChangeColorGrading and SaveSettings write the
 * profile to storage.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.OffenseTD.Core.Managers
{
    public class QualityController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, before any Start runs, so other objects can reach the controller from
        /// their Start. A second controller in a scene replaces the first one here.
        /// </summary>
        public static QualityController QualityInstance;

        /// <summary>
        /// Shown on low-end devices by raising its alpha to 1. The message goes to a Text component
        /// on the same object, so that component must exist, or GetComponent returns null and
        /// setting its text throws.
        /// </summary>
        public CanvasGroup WarningMessage;
        /// <summary>
        /// Post-processing profile whose color grading model is switched on or off. It is
        /// dereferenced without a check whenever color grading is initialised or changed, so it
        /// must be assigned in every scene that reaches those calls.
        /// </summary>
        public PostProcessingProfile Main;

        /// <summary>
        /// Preset dropdown, where index 4 is the custom level. Start sets it only when it is
        /// assigned, but the per-setting Change methods write to it directly and assume it exists.
        /// </summary>
        public Dropdown QualityList;
        /// <summary>
        /// Each group has one button per option. The Initialize and Change methods light one index
        /// and dim the rest, indexing directly, so a group needs three buttons for texture, shadow
        /// resolution and lights, four for anti-aliasing, and two for shadows and color grading.
        /// </summary>
        public Button[] TextureQuality;
        public Button[] AntiAliasing;
        public Button[] Shadows;
        public Button[] ShadowQuality;
        public Button[] LightQuality;
        public Button[] ColorGrading;


        /// <summary>
        /// Distance applied for hard shadows when the quality level is none of 2, 3 or 4. Start
        /// seeds it from the level active when the scene began, and the shadow methods overwrite it
        /// with 0, 30 or 50.
        /// </summary>
        private float _shadowDistance;

        /// <summary>
        /// Inspector flags that choose Start's path. Initialize runs the full pass and also lets
        /// ChangeQualitySettings refresh the buttons; SoftInitialize runs the light pass and clears
        /// Initialize. The full pass clears SoftInitialize, so when both are set only the full pass
        /// runs.
        /// </summary>
        public bool Initialize;
        public bool SoftInitialize;
        public bool LowEnd;
        /// <summary>
        /// Values last read or applied by the Initialize methods; each one selects which button of
        /// its group is lit.
        /// </summary>
        private int _textureLevel;
        private int _aaLevel;
        private ShadowQuality _shadows;
        private ShadowResolution _shadowRes;
        private int _lightCount;

        /// <summary>
        /// True at quality level 4. The Initialize methods then push the saved values into
        /// QualitySettings instead of reading the preset's own values.
        /// </summary>
        private bool _customLevels;
        /// <summary>
        /// Copy of the saved flag, read only by InitializeColorGrading.
        /// </summary>
        private bool _colorGrading;


        /// <summary>
        /// The lit option gets a cyan fill and opaque text; the dimmed options get a black fill and
        /// the same text colour at 10% alpha.
        /// </summary>
        private readonly Color _buttonOn = new Color(0.187f, 1f, 1f, 1f);
        private readonly Color _buttonOff = new Color(0f, 0f, 0f, 1f);
        private readonly Color _textOn = new Color(0.184f, 1f, 1f, 1f);
        private readonly Color _textOff = new Color(0.184f, 1f, 1f, 0.1f);


        private void Awake()
        {
            QualityInstance = this;
        }

        private void Start()
        {
            // Cached before SetQualityLevel runs below, so it holds the shadow distance of the
            // level that was active when the scene started.
            _shadowDistance = QualitySettings.shadowDistance;
            // The load must come before any PlayerData field is read, including the quality level
            // on the next lines.
            PlayerData.Data.Load();

            if (QualityList != null)
            {
                var level = PlayerData.Data.QualityLevel;
                // Setting Dropdown.value through the property raises its onValueChanged event when
                // the value differs, so any handler attached to the list also runs at this point.
                QualityList.value = level;
            }

            // The full pass runs first. InitializeQuality clears SoftInitialize, so the soft block
            // below is skipped whenever both flags are set.
            if (Initialize)
            {
                InitializeQuality();
            }

            if (SoftInitialize)
            {
                // Clearing Initialize keeps ChangeQualitySettings from touching the button groups
                // in scenes that use the soft pass.
                Initialize = false;

                QualitySettings.SetQualityLevel(PlayerData.Data.QualityLevel);
                // At the custom level only the flag is set on this path; the saved per-setting
                // values are not pushed, because none of the Initialize methods is called here.
                if (QualitySettings.GetQualityLevel() == 4)
                {
                    _customLevels = true;
                }
                // Levels 3 and 2 keep their preset and only get their shadows: all to 50 units, and
                // hard to 30.
                else if (QualitySettings.GetQualityLevel() == 3)
                {
                    QualitySettings.shadows = UnityEngine.ShadowQuality.All;
                    _shadowDistance = 50;
                    QualitySettings.shadowDistance = _shadowDistance;
                }
                else if (QualitySettings.GetQualityLevel() == 2)
                {
                    QualitySettings.shadows = UnityEngine.ShadowQuality.HardOnly;
                    _shadowDistance = 30;
                    QualitySettings.shadowDistance = _shadowDistance;
                }

                // Applies the saved color-grading flag to the profile without touching any
                // buttons.
                SoftColorGradingInit();
            }

            LowEnd = PlayerData.Data.LowEnd;
            // The null check lets scenes that have no warning object skip the message.
            if (LowEnd && WarningMessage != null)
            {                
                WarningMessage.alpha = 1;
                WarningMessage.GetComponent<Text>().text = "Best on android 6.0+!";
            }
        }


        //Used if the game is initially loaded or when the game is reset
        public void InitializeQuality()
        {
            // Cleared so that Start's soft block does not run after this full pass. This also
            // holds when the method is called again on reset.
            SoftInitialize = false;
            QualitySettings.SetQualityLevel(PlayerData.Data.QualityLevel);
            // This only raises _customLevels, so a true value left from an earlier call stays
            // true. ChangeQualitySettings is the one place that sets it back to false.
            if (QualitySettings.GetQualityLevel() == 4)
            {
                _customLevels = true;
            }

            // Each call reads or applies one setting and recolours its group. Shadows, shadow
            // resolution and light count also write the value they find back into PlayerData when
            // their group is assigned and the value matches a button. Under a preset, that means
            // the preset's values replace the saved custom ones in memory.
            InitializeTextureLevel();
            InitializeAALevel();
            InitializeShadows();
            InitializeShadowResolution();
            InitializeLightCount();

            // Only the main menu shows the color-grading buttons; other scenes apply the saved
            // flag directly. The scene name is compared exactly, so a renamed menu scene takes the
            // soft path.
            if (SceneManager.GetActiveScene().name == "MainMenu")
            {
                InitializeColorGrading();
            }
            else
            {
                SoftColorGradingInit();

            }
        }

        #region INITIALIZATION METHODS

        /// <summary>
        /// At level 4 the saved limit is applied; otherwise the active preset's limit.
        /// </summary>
        private void InitializeTextureLevel()
        {
            if (_customLevels)
            {
                _textureLevel = PlayerData.Data.TextureLimit;
                QualitySettings.masterTextureLimit = _textureLevel;
            }
            else
            {
                // On the preset path the value is read only to pick a button; it is not stored in
                // PlayerData.
                _textureLevel = QualitySettings.masterTextureLimit;
            }

            // Only the array reference is checked, so the group must hold at least three buttons.
            // A value outside 0..2 matches no case and leaves the buttons as they were.
            if (TextureQuality != null)
            {
                switch (_textureLevel)
                {
                    // masterTextureLimit counts halvings of texture size, so 0 is full size and
                    // the buttons run in reverse order: index 2 is full, 1 is half and 0 is
                    // quarter.
                    case 0: //=== FULL ===
                        TextureQuality[0].GetComponent<Image>().color = _buttonOff;
                        TextureQuality[0].GetComponentInChildren<Text>().color = _textOff;
                        TextureQuality[1].GetComponent<Image>().color = _buttonOff;
                        TextureQuality[1].GetComponentInChildren<Text>().color = _textOff;
                        TextureQuality[2].GetComponent<Image>().color = _buttonOn;
                        TextureQuality[2].GetComponentInChildren<Text>().color = _textOn;
                        break;
                    case 1: //=== HALF ===
                        TextureQuality[0].GetComponent<Image>().color = _buttonOff;
                        TextureQuality[0].GetComponentInChildren<Text>().color = _textOff;
                        TextureQuality[1].GetComponent<Image>().color = _buttonOn;
                        TextureQuality[1].GetComponentInChildren<Text>().color = _textOn;
                        TextureQuality[2].GetComponent<Image>().color = _buttonOff;
                        TextureQuality[2].GetComponentInChildren<Text>().color = _textOff;
                        break;
                    case 2://=== QUARTER ===
                        TextureQuality[0].GetComponent<Image>().color = _buttonOn;
                        TextureQuality[0].GetComponentInChildren<Text>().color = _textOn;
                        TextureQuality[1].GetComponent<Image>().color = _buttonOff;
                        TextureQuality[1].GetComponentInChildren<Text>().color = _textOff;
                        TextureQuality[2].GetComponent<Image>().color = _buttonOff;
                        TextureQuality[2].GetComponentInChildren<Text>().color = _textOff;
                        break;
                }
            }
        }

        /// <summary>
        /// At level 4 the saved sample count is applied; otherwise the preset's.
        /// </summary>
        private void InitializeAALevel()
        {
            if (_customLevels)
            {
                _aaLevel = PlayerData.Data.AaLevel;
                QualitySettings.antiAliasing = _aaLevel;
            }
            else
            {
                // Preset path: the sample count is read for the buttons only and is not stored
                // back.
                _aaLevel = QualitySettings.antiAliasing;
            }

            // Unity's antiAliasing holds a multisample count of 0, 2, 4 or 8, and these map to
            // buttons 0 to 3. For example, 4 samples lights button 2. Any other count leaves the
            // buttons unchanged.
            if (AntiAliasing != null)
            {
                switch (_aaLevel)
                {
                    case 0:
                        AntiAliasing[0].GetComponent<Image>().color = _buttonOn;
                        AntiAliasing[0].GetComponentInChildren<Text>().color = _textOn;
                        AntiAliasing[1].GetComponent<Image>().color = _buttonOff;
                        AntiAliasing[1].GetComponentInChildren<Text>().color = _textOff;
                        AntiAliasing[2].GetComponent<Image>().color = _buttonOff;
                        AntiAliasing[2].GetComponentInChildren<Text>().color = _textOff;
                        AntiAliasing[3].GetComponent<Image>().color = _buttonOff;
                        AntiAliasing[3].GetComponentInChildren<Text>().color = _textOff;
                        break;
                    case 2:
                        AntiAliasing[0].GetComponent<Image>().color = _buttonOff;
                        AntiAliasing[0].GetComponentInChildren<Text>().color = _textOff;
                        AntiAliasing[1].GetComponent<Image>().color = _buttonOn;
                        AntiAliasing[1].GetComponentInChildren<Text>().color = _textOn;
                        AntiAliasing[2].GetComponent<Image>().color = _buttonOff;
                        AntiAliasing[2].GetComponentInChildren<Text>().color = _textOff;
                        AntiAliasing[3].GetComponent<Image>().color = _buttonOff;
                        AntiAliasing[3].GetComponentInChildren<Text>().color = _textOff;
                        break;
                    case 4:
                        AntiAliasing[0].GetComponent<Image>().color = _buttonOff;
                        AntiAliasing[0].GetComponentInChildren<Text>().color = _textOff;
                        AntiAliasing[1].GetComponent<Image>().color = _buttonOff;
                        AntiAliasing[1].GetComponentInChildren<Text>().color = _textOff;
                        AntiAliasing[2].GetComponent<Image>().color = _buttonOn;
                        AntiAliasing[2].GetComponentInChildren<Text>().color = _textOn;
                        AntiAliasing[3].GetComponent<Image>().color = _buttonOff;
                        AntiAliasing[3].GetComponentInChildren<Text>().color = _textOff;
                        break;
                    case 8:
                        AntiAliasing[0].GetComponent<Image>().color = _buttonOff;
                        AntiAliasing[0].GetComponentInChildren<Text>().color = _textOff;
                        AntiAliasing[1].GetComponent<Image>().color = _buttonOff;
                        AntiAliasing[1].GetComponentInChildren<Text>().color = _textOff;
                        AntiAliasing[2].GetComponent<Image>().color = _buttonOff;
                        AntiAliasing[2].GetComponentInChildren<Text>().color = _textOff;
                        AntiAliasing[3].GetComponent<Image>().color = _buttonOn;
                        AntiAliasing[3].GetComponentInChildren<Text>().color = _textOn;
                        break;
                }
            }
        }

        /// <summary>
        /// At level 4 this applies the saved shadow type, otherwise it reads the preset's. It then
        /// lights button 0 for Disable or button 1 for HardOnly and sets the distance to match.
        /// ShadowQuality.All matches no case, so its buttons and distance are left alone, and
        /// nothing is written to PlayerData unless the Shadows group is assigned.
        /// </summary>
        private void InitializeShadows()
        {
            if (_customLevels)
            {
                _shadows = PlayerData.Data.Shadows;
                QualitySettings.shadows = _shadows;
            }
            else
            {
                _shadows = QualitySettings.shadows;
            }

            if (Shadows != null)
            {
                switch (_shadows)
                {
                    // The enum is written out as UnityEngine.ShadowQuality because the Button[]
                    // field named ShadowQuality would be found first when the name is used in an
                    // expression.
                    case UnityEngine.ShadowQuality.Disable:
                        Shadows[0].GetComponent<Image>().color = _buttonOn;
                        Shadows[0].GetComponentInChildren<Text>().color = _textOn;
                        Shadows[1].GetComponent<Image>().color = _buttonOff;
                        Shadows[1].GetComponentInChildren<Text>().color = _textOff;

                        // The cached distance is zeroed as well. After that, a hard-shadow choice
                        // at a level outside 2..4 reapplies 0.
                        _shadowDistance = 0;
                        QualitySettings.shadowDistance = _shadowDistance;
                        PlayerData.Data.Shadows = UnityEngine.ShadowQuality.Disable;

                        break;

                    case UnityEngine.ShadowQuality.HardOnly:
                        Shadows[0].GetComponent<Image>().color = _buttonOff;
                        Shadows[0].GetComponentInChildren<Text>().color = _textOff;
                        Shadows[1].GetComponent<Image>().color = _buttonOn;
                        Shadows[1].GetComponentInChildren<Text>().color = _textOn;

                        // Worked values: level 2 gives 30 units, and levels 3 and 4 give 50. At
                        // levels 0 and 1 the assignment after the branches reapplies the cached
                        // _shadowDistance from Start or from an earlier call.
                        if (QualitySettings.GetQualityLevel() == 2)
                        {
                            _shadowDistance = 30;
                            QualitySettings.shadowDistance = _shadowDistance;
                        }
                        else if (QualitySettings.GetQualityLevel() == 3 || QualitySettings.GetQualityLevel() == 4)
                        {
                            _shadowDistance = 50;
                            QualitySettings.shadowDistance = _shadowDistance;
                        }
                        QualitySettings.shadowDistance = _shadowDistance;
                        PlayerData.Data.Shadows = UnityEngine.ShadowQuality.HardOnly;

                        break;
                }
            }
        }

        /// <summary>
        /// At level 4 the saved resolution is applied; otherwise the preset's.
        /// </summary>
        private void InitializeShadowResolution()
        {
            if (_customLevels)
            {
                _shadowRes = PlayerData.Data.ShadowRes;
                QualitySettings.shadowResolution = _shadowRes;
            }
            else
            {
                // Preset path: the resolution shown and stored below is whatever the preset holds.
                _shadowRes = QualitySettings.shadowResolution;
            }
            // ShadowResolution.VeryHigh has no button and matches no case, so the buttons and
            // PlayerData stay untouched. Each matched case stores the value back, so a preset's
            // resolution replaces the saved custom one.
            if (ShadowQuality != null)
            {
                switch (_shadowRes)
                {
                    case ShadowResolution.Low:
                        ShadowQuality[0].GetComponent<Image>().color = _buttonOn;
                        ShadowQuality[0].GetComponentInChildren<Text>().color = _textOn;
                        ShadowQuality[1].GetComponent<Image>().color = _buttonOff;
                        ShadowQuality[1].GetComponentInChildren<Text>().color = _textOff;
                        ShadowQuality[2].GetComponent<Image>().color = _buttonOff;
                        ShadowQuality[2].GetComponentInChildren<Text>().color = _textOff;
                        PlayerData.Data.ShadowRes = ShadowResolution.Low;
                        break;

                    case ShadowResolution.Medium:
                        ShadowQuality[0].GetComponent<Image>().color = _buttonOff;
                        ShadowQuality[0].GetComponentInChildren<Text>().color = _textOff;
                        ShadowQuality[1].GetComponent<Image>().color = _buttonOn;
                        ShadowQuality[1].GetComponentInChildren<Text>().color = _textOn;
                        ShadowQuality[2].GetComponent<Image>().color = _buttonOff;
                        ShadowQuality[2].GetComponentInChildren<Text>().color = _textOff;
                        PlayerData.Data.ShadowRes = ShadowResolution.Medium;
                        break;

                    case ShadowResolution.High:
                        ShadowQuality[0].GetComponent<Image>().color = _buttonOff;
                        ShadowQuality[0].GetComponentInChildren<Text>().color = _textOff;
                        ShadowQuality[1].GetComponent<Image>().color = _buttonOff;
                        ShadowQuality[1].GetComponentInChildren<Text>().color = _textOff;
                        ShadowQuality[2].GetComponent<Image>().color = _buttonOn;
                        ShadowQuality[2].GetComponentInChildren<Text>().color = _textOn;
                        PlayerData.Data.ShadowRes = ShadowResolution.High;
                        break;
                }
            }
        }

        /// <summary>
        /// At level 4 the saved count is applied; otherwise the preset's pixel light count.
        /// </summary>
        private void InitializeLightCount()
        {
            if (_customLevels)
            {
                _lightCount = PlayerData.Data.LightCount;
                QualitySettings.pixelLightCount = _lightCount;
            }
            else
            {
                // Preset path: the pixel light count comes from the active preset.
                _lightCount = QualitySettings.pixelLightCount;
            }

            if (LightQuality != null)
            {
                // Pixel light counts 1, 2 and 3 map to buttons 0 to 2. A count of 0 or above 3
                // lights nothing and is not written back to PlayerData.
                switch (_lightCount)
                {
                    case 1:
                        LightQuality[0].GetComponent<Image>().color = _buttonOn;
                        LightQuality[0].GetComponentInChildren<Text>().color = _textOn;
                        LightQuality[1].GetComponent<Image>().color = _buttonOff;
                        LightQuality[1].GetComponentInChildren<Text>().color = _textOff;
                        LightQuality[2].GetComponent<Image>().color = _buttonOff;
                        LightQuality[2].GetComponentInChildren<Text>().color = _textOff;
                        PlayerData.Data.LightCount = 1;
                        break;
                    case 2:
                        LightQuality[0].GetComponent<Image>().color = _buttonOff;
                        LightQuality[0].GetComponentInChildren<Text>().color = _textOff;
                        LightQuality[1].GetComponent<Image>().color = _buttonOn;
                        LightQuality[1].GetComponentInChildren<Text>().color = _textOn;
                        LightQuality[2].GetComponent<Image>().color = _buttonOff;
                        LightQuality[2].GetComponentInChildren<Text>().color = _textOff;
                        PlayerData.Data.LightCount = 2;
                        break;
                    case 3:
                        LightQuality[0].GetComponent<Image>().color = _buttonOff;
                        LightQuality[0].GetComponentInChildren<Text>().color = _textOff;
                        LightQuality[1].GetComponent<Image>().color = _buttonOff;
                        LightQuality[1].GetComponentInChildren<Text>().color = _textOff;
                        LightQuality[2].GetComponent<Image>().color = _buttonOn;
                        LightQuality[2].GetComponentInChildren<Text>().color = _textOn;
                        PlayerData.Data.LightCount = 3;
                        break;
                }
            }
        }

        /// <summary>
        /// Main-menu path: this reads the saved flag, lights button 0 for off or button 1 for on,
        /// and applies the flag to the profile. If the ColorGrading group is not assigned, the
        /// profile is left as it was too, since both steps sit inside the check.
        /// </summary>
        private void InitializeColorGrading()
        {
            _colorGrading = PlayerData.Data.ColorGrading;

            if (ColorGrading != null)
            {
                if (_colorGrading == false)
                {
                    ColorGrading[0].GetComponent<Image>().color = _buttonOn;
                    ColorGrading[0].GetComponentInChildren<Text>().color = _textOn;
                    ColorGrading[1].GetComponent<Image>().color = _buttonOff;
                    ColorGrading[1].GetComponentInChildren<Text>().color = _textOff;
                    Main.colorGrading.enabled = false;
                }
                else if (_colorGrading == true)
                {
                    ColorGrading[1].GetComponent<Image>().color = _buttonOn;
                    ColorGrading[1].GetComponentInChildren<Text>().color = _textOn;
                    ColorGrading[0].GetComponent<Image>().color = _buttonOff;
                    ColorGrading[0].GetComponentInChildren<Text>().color = _textOff;
                    Main.colorGrading.enabled = true;
                }
            }
            
        }

        /// <summary>
        /// Profile-only counterpart used by the soft pass and by non-menu scenes. It copies the
        /// saved flag to the color grading model and does no button work.
        /// </summary>
        private void SoftColorGradingInit()
        {
            if (PlayerData.Data.ColorGrading)
            {
                Main.colorGrading.enabled = true;
            }
            else
            {
                Main.colorGrading.enabled = false;
            }
        }
        #endregion

        #region NEW WAY TO CHANGE GRAPHICS SETTINGS


        /// <summary>
        /// A single method to change all graphics settings
        /// </summary>
        public void ChangeQualitySettings(int qualityIndex)
        {
            

            // SetQualityLevel loads every value of the chosen preset. The index is stored in
            // PlayerData in memory only and is persisted once Save runs, for example from
            // SaveSettings.
            QualitySettings.SetQualityLevel(qualityIndex);
            PlayerData.Data.QualityLevel = qualityIndex;

            // Index 4 is the custom level, so the refresh below reapplies the saved texture,
            // anti-aliasing, shadow, resolution and light values over the preset.
            if (qualityIndex == 4)
            {
                _customLevels = true;
            }
            else
            {
                _customLevels = false;
            }

            // The refresh runs only when the full pass is enabled, and color grading is not
            // touched. Example: picking preset 2 can write its shadow type, resolution and light
            // count into PlayerData. Returning to 4 later then restores the saved texture limit
            // and anti-aliasing but uses preset 2's values for those other three.
            if (Initialize)
            {
                InitializeTextureLevel();
                InitializeAALevel();
                InitializeShadows();
                InitializeShadowResolution();
                InitializeLightCount();
            }
        }

        /// <summary>
        /// Button handler for texture size. level is the masterTextureLimit to use: 0 is full, 1 is
        /// half and 2 is quarter.
        /// </summary>
        public void ChangeTextureLevel(int level)
        {
            // Any per-setting change moves the game to the custom level 4 and shows that in the
            // dropdown. SetQualityLevel loads preset 4's stored values first, so the one value
            // below is applied on top of them; _customLevels is not changed here.
            if (QualitySettings.GetQualityLevel() != 4)
            {
                QualitySettings.SetQualityLevel(4);
                QualityList.value = 4;
            }
            switch (level)
            {
                case 0:
                    TextureQuality[0].GetComponent<Image>().color = _buttonOff;
                    TextureQuality[0].GetComponentInChildren<Text>().color = _textOff;
                    TextureQuality[1].GetComponent<Image>().color = _buttonOff;
                    TextureQuality[1].GetComponentInChildren<Text>().color = _textOff;
                    TextureQuality[2].GetComponent<Image>().color = _buttonOn;
                    TextureQuality[2].GetComponentInChildren<Text>().color = _textOn;
                    break;
                case 1:
                    TextureQuality[0].GetComponent<Image>().color = _buttonOff;
                    TextureQuality[0].GetComponentInChildren<Text>().color = _textOff;
                    TextureQuality[1].GetComponent<Image>().color = _buttonOn;
                    TextureQuality[1].GetComponentInChildren<Text>().color = _textOn;
                    TextureQuality[2].GetComponent<Image>().color = _buttonOff;
                    TextureQuality[2].GetComponentInChildren<Text>().color = _textOff;
                    break;
                case 2:
                    TextureQuality[0].GetComponent<Image>().color = _buttonOn;
                    TextureQuality[0].GetComponentInChildren<Text>().color = _textOn;
                    TextureQuality[1].GetComponent<Image>().color = _buttonOff;
                    TextureQuality[1].GetComponentInChildren<Text>().color = _textOff;
                    TextureQuality[2].GetComponent<Image>().color = _buttonOff;
                    TextureQuality[2].GetComponentInChildren<Text>().color = _textOff;
                    break;
            }
            // The value is applied and stored even when level is outside 0..2; in that case the
            // switch above leaves the buttons as they were.
            QualitySettings.masterTextureLimit = level;
            PlayerData.Data.TextureLimit = level;
        }

        /// <summary>
        /// level is the multisample count. The values 0, 2, 4 and 8 light buttons 0 to 3, and any
        /// other number is still passed to QualitySettings and stored.
        /// </summary>
        public void ChangeAALevel(int level)
        {
            // Same switch to the custom level 4 as in ChangeTextureLevel.
            if (QualitySettings.GetQualityLevel() != 4)
            {
                QualitySettings.SetQualityLevel(4);
                QualityList.value = 4;
            }
            switch (level)
            {
                case 0:
                    AntiAliasing[0].GetComponent<Image>().color = _buttonOn;
                    AntiAliasing[0].GetComponentInChildren<Text>().color = _textOn;
                    AntiAliasing[1].GetComponent<Image>().color = _buttonOff;
                    AntiAliasing[1].GetComponentInChildren<Text>().color = _textOff;
                    AntiAliasing[2].GetComponent<Image>().color = _buttonOff;
                    AntiAliasing[2].GetComponentInChildren<Text>().color = _textOff;
                    AntiAliasing[3].GetComponent<Image>().color = _buttonOff;
                    AntiAliasing[3].GetComponentInChildren<Text>().color = _textOff;
                    break;
                case 2:
                    AntiAliasing[0].GetComponent<Image>().color = _buttonOff;
                    AntiAliasing[0].GetComponentInChildren<Text>().color = _textOff;
                    AntiAliasing[1].GetComponent<Image>().color = _buttonOn;
                    AntiAliasing[1].GetComponentInChildren<Text>().color = _textOn;
                    AntiAliasing[2].GetComponent<Image>().color = _buttonOff;
                    AntiAliasing[2].GetComponentInChildren<Text>().color = _textOff;
                    AntiAliasing[3].GetComponent<Image>().color = _buttonOff;
                    AntiAliasing[3].GetComponentInChildren<Text>().color = _textOff;
                    break;
                case 4:
                    AntiAliasing[0].GetComponent<Image>().color = _buttonOff;
                    AntiAliasing[0].GetComponentInChildren<Text>().color = _textOff;
                    AntiAliasing[1].GetComponent<Image>().color = _buttonOff;
                    AntiAliasing[1].GetComponentInChildren<Text>().color = _textOff;
                    AntiAliasing[2].GetComponent<Image>().color = _buttonOn;
                    AntiAliasing[2].GetComponentInChildren<Text>().color = _textOn;
                    AntiAliasing[3].GetComponent<Image>().color = _buttonOff;
                    AntiAliasing[3].GetComponentInChildren<Text>().color = _textOff;
                    break;
                case 8:
                    AntiAliasing[0].GetComponent<Image>().color = _buttonOff;
                    AntiAliasing[0].GetComponentInChildren<Text>().color = _textOff;
                    AntiAliasing[1].GetComponent<Image>().color = _buttonOff;
                    AntiAliasing[1].GetComponentInChildren<Text>().color = _textOff;
                    AntiAliasing[2].GetComponent<Image>().color = _buttonOff;
                    AntiAliasing[2].GetComponentInChildren<Text>().color = _textOff;
                    AntiAliasing[3].GetComponent<Image>().color = _buttonOn;
                    AntiAliasing[3].GetComponentInChildren<Text>().color = _textOn;
                    break;
            }

            QualitySettings.antiAliasing = level;
            PlayerData.Data.AaLevel = level;
        }

        /// <summary>
        /// level 0 turns shadows off and level 1 selects hard shadows. Any other value changes
        /// nothing beyond the switch to level 4.
        /// </summary>
        public void ChangeShadowLevel(int level)
        {
            if (QualitySettings.GetQualityLevel() != 4)
            {
                QualitySettings.SetQualityLevel(4);
                QualityList.value = 4;
            }
            switch (level)
            {
                case 0:
                    Shadows[0].GetComponent<Image>().color = _buttonOn;
                    Shadows[0].GetComponentInChildren<Text>().color = _textOn;
                    Shadows[1].GetComponent<Image>().color = _buttonOff;
                    Shadows[1].GetComponentInChildren<Text>().color = _textOff;

                    // The type, the live distance and the cached distance are all set together,
                    // matching the Disable case in InitializeShadows.
                    QualitySettings.shadows = UnityEngine.ShadowQuality.Disable;
                    _shadowDistance = 0;
                    QualitySettings.shadowDistance = _shadowDistance;
                    PlayerData.Data.Shadows = UnityEngine.ShadowQuality.Disable;
                    break;
                case 1:
                    Shadows[0].GetComponent<Image>().color = _buttonOff;
                    Shadows[0].GetComponentInChildren<Text>().color = _textOff;
                    Shadows[1].GetComponent<Image>().color = _buttonOn;
                    Shadows[1].GetComponentInChildren<Text>().color = _textOn;

                    QualitySettings.shadows = UnityEngine.ShadowQuality.HardOnly;
                    // The quality level is 4 by this point, so hard shadows get a 50-unit
                    // distance.
                    if (QualitySettings.GetQualityLevel() == 2)
                    {
                        _shadowDistance = 30;
                        QualitySettings.shadowDistance = _shadowDistance;
                    }
                    else if (QualitySettings.GetQualityLevel() == 3 || QualitySettings.GetQualityLevel() == 4)
                    {
                        _shadowDistance = 50;
                        QualitySettings.shadowDistance = _shadowDistance;
                    }

                    PlayerData.Data.Shadows = UnityEngine.ShadowQuality.HardOnly;
                    break;
            }
        }

        /// <summary>
        /// level 0, 1 and 2 choose Low, Medium and High resolution; any other value only switches
        /// to level 4.
        /// </summary>
        public void ChangeShadowResolution(int level)
        {
            if (QualitySettings.GetQualityLevel() != 4)
            {
                QualitySettings.SetQualityLevel(4);
                QualityList.value = 4;
            }
            switch (level)
            {
                case 0:
                    ShadowQuality[0].GetComponent<Image>().color = _buttonOn;
                    ShadowQuality[0].GetComponentInChildren<Text>().color = _textOn;
                    ShadowQuality[1].GetComponent<Image>().color = _buttonOff;
                    ShadowQuality[1].GetComponentInChildren<Text>().color = _textOff;
                    ShadowQuality[2].GetComponent<Image>().color = _buttonOff;
                    ShadowQuality[2].GetComponentInChildren<Text>().color = _textOff;

                    QualitySettings.shadowResolution = ShadowResolution.Low;
                    PlayerData.Data.ShadowRes = ShadowResolution.Low;
                    break;
                case 1:
                    ShadowQuality[0].GetComponent<Image>().color = _buttonOff;
                    ShadowQuality[0].GetComponentInChildren<Text>().color = _textOff;
                    ShadowQuality[1].GetComponent<Image>().color = _buttonOn;
                    ShadowQuality[1].GetComponentInChildren<Text>().color = _textOn;
                    ShadowQuality[2].GetComponent<Image>().color = _buttonOff;
                    ShadowQuality[2].GetComponentInChildren<Text>().color = _textOff;

                    QualitySettings.shadowResolution = ShadowResolution.Medium;
                    PlayerData.Data.ShadowRes = ShadowResolution.Medium;
                    break;
                case 2:
                    ShadowQuality[0].GetComponent<Image>().color = _buttonOff;
                    ShadowQuality[0].GetComponentInChildren<Text>().color = _textOff;
                    ShadowQuality[1].GetComponent<Image>().color = _buttonOff;
                    ShadowQuality[1].GetComponentInChildren<Text>().color = _textOff;
                    ShadowQuality[2].GetComponent<Image>().color = _buttonOn;
                    ShadowQuality[2].GetComponentInChildren<Text>().color = _textOn;

                    QualitySettings.shadowResolution = ShadowResolution.High;
                    PlayerData.Data.ShadowRes = ShadowResolution.High;
                    break;
            }
        }

        /// <summary>
        /// level is the pixel light count. Values 1 to 3 light buttons 0 to 2, and any value,
        /// including 0, is applied and stored.
        /// </summary>
        public void ChangeLightCount(int level)
        {
            if (QualitySettings.GetQualityLevel() != 4)
            {
                QualitySettings.SetQualityLevel(4);
                QualityList.value = 4;
            }
            switch (level)
            {
                case 1:
                    LightQuality[0].GetComponent<Image>().color = _buttonOn;
                    LightQuality[0].GetComponentInChildren<Text>().color = _textOn;
                    LightQuality[1].GetComponent<Image>().color = _buttonOff;
                    LightQuality[1].GetComponentInChildren<Text>().color = _textOff;
                    LightQuality[2].GetComponent<Image>().color = _buttonOff;
                    LightQuality[2].GetComponentInChildren<Text>().color = _textOff;
                    break;
                case 2:
                    LightQuality[0].GetComponent<Image>().color = _buttonOff;
                    LightQuality[0].GetComponentInChildren<Text>().color = _textOff;
                    LightQuality[1].GetComponent<Image>().color = _buttonOn;
                    LightQuality[1].GetComponentInChildren<Text>().color = _textOn;
                    LightQuality[2].GetComponent<Image>().color = _buttonOff;
                    LightQuality[2].GetComponentInChildren<Text>().color = _textOff;
                    break;
                case 3:
                    LightQuality[0].GetComponent<Image>().color = _buttonOff;
                    LightQuality[0].GetComponentInChildren<Text>().color = _textOff;
                    LightQuality[1].GetComponent<Image>().color = _buttonOff;
                    LightQuality[1].GetComponentInChildren<Text>().color = _textOff;
                    LightQuality[2].GetComponent<Image>().color = _buttonOn;
                    LightQuality[2].GetComponentInChildren<Text>().color = _textOn;
                    break;
            }
            QualitySettings.pixelLightCount = level;
            PlayerData.Data.LightCount = level;
        }

        /// <summary>
        /// Unlike the other Change methods, this one does not switch the quality level, and it
        /// writes the profile to storage at once for either choice.
        /// </summary>
        public void ChangeColorGrading(bool activate)
        {
            if (activate == false)
            {
                ColorGrading[0].GetComponent<Image>().color = _buttonOn;
                ColorGrading[0].GetComponentInChildren<Text>().color = _textOn;
                ColorGrading[1].GetComponent<Image>().color = _buttonOff;
                ColorGrading[1].GetComponentInChildren<Text>().color = _textOff;
                Main.colorGrading.enabled = false;
                PlayerData.Data.ColorGrading = false;
                PlayerData.Data.Save();
            }
            else if (activate == true)
            {
                ColorGrading[1].GetComponent<Image>().color = _buttonOn;
                ColorGrading[1].GetComponentInChildren<Text>().color = _textOn;
                ColorGrading[0].GetComponent<Image>().color = _buttonOff;
                ColorGrading[0].GetComponentInChildren<Text>().color = _textOff;
                Main.colorGrading.enabled = true;
                PlayerData.Data.ColorGrading = true;
                PlayerData.Data.Save();
            }

        }
        #endregion

        /// <summary>
        /// Saves the current settings
        /// </summary>
        public void SaveSettings()
        {
            // Needed after ChangeQualitySettings and the per-setting Change methods, which update
            // PlayerData only in memory.
            PlayerData.Data.Save();
        }
    }
}
