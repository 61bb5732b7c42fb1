/*
 * Shows one block parameter as an icon plus a text or boolean value, and opens its editor when
 * pressed. Initialize stores the parameter and draws it. UpdateParameterDisplay picks the icon
 * sprite from the parameter's type and ID, fills in the value text or boolean image, redraws
 * numeric parameters of the same mode that depend on this one, and records the value it showed.
 * Update redraws whenever the parameter's value object differs from the recorded one.
 * ParemeterPressed moves the programming canvas into parameter editing, using CreateAdorner to
 * build the editor for the parameter's kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace Views
{
    public class ParameterBlockView : MonoBehaviour
    {
        public Image IconImage;
        public Image InputFieldImage;
        public Image InputFieldBackgroundImage;
        public TextMeshProUGUI Text;
        public Image SelectedOverlayImage;

        public IParameter Parameter { get; private set; }

        /// <summary>
        /// Holds clones of IconImage that show the second and later icons of an enum set. It is
        /// created only for an EnumSetParameter, which is also the only branch that resizes it.
        /// </summary>
        private List<Image> ExtraIconImages;

        /// <summary>
        /// Value shown by the last redraw; Update compares it by reference with the current
        /// RawValue.
        /// </summary>
        protected object OldRawValue;

        void Start()
        {
            // Do nothing.
        }

        public RectTransform ParameterRectTransform { get; private set; }

        /// <summary>
        /// Must run before the first Update, which dereferences Parameter. The list is created
        /// before UpdateParameterDisplay runs so that its enum set branch can resize it.
        /// </summary>
        public void Initialize(IParameter parameter)
        {
            this.Parameter = parameter;

            if(this.Parameter is EnumSetParameter)
            {
                this.ExtraIconImages = new List<Image>();
            }

            this.ParameterRectTransform = GetComponent<RectTransform>();
            this.UpdateParameterDisplay();
        }

        public virtual void UpdateParameterDisplay()
        {
            BlockDefs.ParameterType paramType = this.Parameter.Definition.ParameterType();
            string iconFileName = string.Empty;
            bool isBoolean = false;

            // A numeric icon may depend on another parameter of the active mode, named by
            // Dependency(). That parameter's value becomes a metric: its float value, its enum
            // value as an integer, or 0 for any other type. If no such parameter exists, the
            // one-argument icon lookup is used.
            if (paramType is BlockDefs.FloatNumericParameterType)
            {
                BlockDefs.FloatNumericParameterType floatNumericParameterType = paramType as BlockDefs.FloatNumericParameterType;
                if (floatNumericParameterType.HasDependency())
                {
                    IParameter otherParameter = this.Parameter.Instruction.ActiveMode.Parameters.FirstOrDefault(parameter => parameter.Definition.ID() == floatNumericParameterType.Dependency());
                    if (otherParameter != null)
                    {
                        float metric = 0;
                        if (otherParameter.Definition.ParameterType() is BlockDefs.FloatNumericParameterType)
                        {
                            metric = (float)otherParameter.RawValue;
                        }
                        else if (otherParameter.Definition.ParameterType() is BlockDefs.EnumParameterType)
                        {
                            metric = (otherParameter.RawValue as BlockDefs.EnumValue).AsInt();
                        }
                        iconFileName = floatNumericParameterType.IconFileNameForValue((float)this.Parameter.RawValue, metric);
                    }
                    else
                    {
                        iconFileName = floatNumericParameterType.IconFileNameForValue((float)this.Parameter.RawValue);
                    }
                }
                else
                {
                    iconFileName = floatNumericParameterType.IconFileNameForValue((float)this.Parameter.RawValue);
                }
            }
            else if (this.Parameter is EnumSetParameter)
            {
                EnumSetParameter enumSetParameter = this.Parameter as EnumSetParameter;
                BlockDefs.EnumParameterType enumParameterType = paramType as BlockDefs.EnumParameterType;

                // A colour set shows its first selected colour in IconImage and each further one
                // in an extra image. With three selected colours, two extra images are kept and
                // take set entries 1 and 2.
                if (this.Parameter.Definition.ID() == BlockDefs.ParameterID.SET_OF_COLORS)
                {
                    int setValues = enumSetParameter.CountSetValues();

                    // With no colour selected, the main icon is hidden and the extra icons are
                    // removed; the note name set here only gives the Load call below a name.
                    if (setValues == 0)
                    {
                        this.IconImage.gameObject.SetActive(false);
                        CreateRequiredIconImages(0);
                        iconFileName = "Identification_Note";
                    }
                    else
                    {
                        this.IconImage.gameObject.SetActive(true);

                        BlockDefs.EnumValue[] setValuesArray = enumSetParameter.ToEnumValueArray();
                        CreateRequiredIconImages(setValues - 1);

                        for (int i = 1; i < setValues; i++)
                        {
                            iconFileName = enumParameterType.IconName(setValuesArray[i].imageSuffix + "_Selected");
                            this.ExtraIconImages[i - 1].sprite = Managers.AppManager.Instance.SpriteManager.Load(iconFileName, BaseSpriteManager.use4x);
                        }

                        iconFileName = enumParameterType.IconName(setValuesArray[0].imageSuffix + "_Selected");
                    }
                }
                else if (this.Parameter.Definition.ID() == BlockDefs.ParameterID.BUTTONS)
                {
                    // A button set shows every allowed value from index 1 on, each with a selected
                    // or unselected sprite. Value 1 goes to IconImage and values 2 onward go to
                    // extra images, so six allowed values need four extras. Value 0 is never
                    // shown.
                    BlockDefs.EnumValue[] values = enumParameterType.AllowedValues();
                    int enumCount = values.Length;
                    CreateRequiredIconImages(enumCount - 2);

                    for (int i = 2; i < enumCount; ++i)
                    {
                        string state = "_Unselected";
                        if (enumSetParameter.ContainsValue(values[i]))
                        {
                            state = "_Selected";
                        }

                        iconFileName = enumParameterType.IconName(values[i].imageSuffix + state);
                        this.ExtraIconImages[i - 2].sprite = Managers.AppManager.Instance.SpriteManager.Load(iconFileName, BaseSpriteManager.use4x);
                    }

                    string state2 = "_Unselected";
                    if (enumSetParameter.ContainsValue(values[1]))
                    {
                        state2 = "_Selected";
                    }

                    iconFileName = enumParameterType.IconName(values[1].imageSuffix + state2);
                }
                else
                {
                    // Any other enum set shows the icon of its first allowed value, whatever is
                    // selected.
                    iconFileName = enumParameterType.IconName(enumParameterType.AllowedValues()[0].imageSuffix);
                }
            }
            else if (paramType is BlockDefs.EnumParameterType)
            {
                BlockDefs.EnumParameterType enumParameterType = paramType as BlockDefs.EnumParameterType;
                BlockDefs.EnumValue currentValue = (BlockDefs.EnumValue)this.Parameter.RawValue;

                // An identification icon, if the type defines one, takes precedence over the icon
                // of the current value; only a null name falls back.
                iconFileName = enumParameterType.IdentificationIconName();
                if (iconFileName == null)
                {
                    iconFileName = enumParameterType.IconName(currentValue.imageSuffix);
                }

                isBoolean = enumParameterType.IsBool();
            }
            else if (this.Parameter.Definition.ID() == BlockDefs.ParameterID.NOTE)
            {
                iconFileName = "Identification_Note";
            }

            // A parameter matching none of the branches above passes the empty string here.
            this.IconImage.sprite = Managers.AppManager.Instance.SpriteManager.Load(iconFileName, BaseSpriteManager.use4x);

            // Maybe this is an input block that might need updating if some other input block has changed
            BlockDefs.FloatNumericParameterType floatParamType;
            // Numeric parameters that depend on this parameter are redrawn now and not left until
            // their own value changes.
            foreach (IParameter parameter in this.Parameter.Instruction.ActiveMode.Parameters)
            {
                floatParamType = parameter.Definition.ParameterType() as BlockDefs.FloatNumericParameterType;
                if ((parameter != this.Parameter) && (floatParamType != null) && floatParamType.HasDependency()
                    && floatParamType.Dependency() == this.Parameter.Definition.ID() && parameter.View != null)
                {
                    parameter.View.UpdateParameterDisplay();
                }
            }

            // Final update of the view
            {
                {
                    {
                        // Branch order matters. Booleans show a True or False sprite instead of
                        // text, enum sets show their display text, and other enums show their
                        // integer value. Everything else shows RawValue as text with '.' replaced
                        // by the culture's decimal separator, so 2.5 shows as "2,5" where that
                        // separator is a comma.
                        if (isBoolean)
                        {
                            this.Text.gameObject.SetActive(false);
                            this.InputFieldImage.gameObject.SetActive(true);
                            BlockDefs.EnumValue value = (BlockDefs.EnumValue)this.Parameter.RawValue;
                            bool boolValue = value.AsBool();
                            string iconName = "ValueDisplay_Boolean";
                            iconName += boolValue == false ? "_False" : "_True";
                            this.InputFieldImage.sprite = Managers.AppManager.Instance.SpriteManager.Load(iconName, BaseSpriteManager.use4x);
                        }
                        else if (this.Parameter is Model.EnumSetParameter)
                        {
                            this.Text.gameObject.SetActive(true);

                            TextHelper.SetTextAndTruncateWithDots(this.Text, (this.Parameter as Model.EnumSetParameter).DisplayValue());

                            this.InputFieldImage.gameObject.SetActive(false);
                        }
                        else if (paramType is BlockDefs.EnumParameterType)
                        {
                            this.Text.gameObject.SetActive(true);
                            this.Text.text = (this.Parameter.RawValue as BlockDefs.EnumValue).AsInt().ToString();
                            this.InputFieldImage.gameObject.SetActive(false);
                        }
                        else
                        {
                            this.Text.gameObject.SetActive(true);
                            TextHelper.SetTextAndTruncateWithDots(
                                    this.Text,
                                    this.Parameter.RawValue.ToString().Replace(".", BuildConfigurationManager.Instance.CurrentCultureInfo.NumberFormat.NumberDecimalSeparator));
                            this.InputFieldImage.gameObject.SetActive(false);
                        }

                        // Recording the value here stops Update from redrawing again until
                        // RawValue changes.
                        this.OldRawValue = this.Parameter.RawValue;
                    }
                }
            }
        }

        /// <summary>
        /// Grows or shrinks ExtraIconImages to exactly count entries. New entries clone IconImage,
        /// including its current sprite and active state, under the same parent and with the same
        /// scale. Surplus entries are destroyed from the end: with three images and count 1,
        /// indices 2 and 1 are destroyed and RemoveRange(1, 2) drops them.
        /// </summary>
        private void CreateRequiredIconImages(int count)
        {
            if (this.ExtraIconImages.Count == count)
            {
                return;
            }

            if (this.ExtraIconImages.Count > count)
            {
                for (int i = this.ExtraIconImages.Count - 1; i >= count; i--)
                {
                    Destroy(this.ExtraIconImages[i].gameObject);
                }

                this.ExtraIconImages.RemoveRange(count, this.ExtraIconImages.Count - count);
            }
            else
            {
                for (int i = this.ExtraIconImages.Count; i < count; i++)
                {
                    GameObject imageGameObject = Instantiate(this.IconImage.gameObject, this.IconImage.transform.position, this.IconImage.transform.rotation) as GameObject;
                    imageGameObject.transform.SetParent(this.IconImage.transform.parent);
                    imageGameObject.transform.localScale = this.IconImage.transform.localScale;
                    this.ExtraIconImages.Add(imageGameObject.GetComponent<Image>());
                }
            }
        }

        /// <summary>
        /// Writes text straight into the label; the next UpdateParameterDisplay replaces it.
        /// </summary>
        public void SetParameterValue(string value)
        {
            TextHelper.SetTextAndTruncateWithDots(this.Text, value);
        }

        /// <summary>
        /// Polls every frame. The != on object compares references, so a change is noticed whenever
        /// RawValue returns a different object.
        /// </summary>
        private void Update()
        {
            if (this.OldRawValue != this.Parameter.RawValue)
            {
                this.UpdateParameterDisplay();
            }
        }

        /// <summary>
        /// Does nothing outside programming canvas mode.
        /// </summary>
        public void ParemeterPressed()
        {
            Modi.ProgrammingCanvasModus programmingCanvasModus;
            if (!Managers.AppManager.UIMainModus.IsInProgrammingCanvasMode(out programmingCanvasModus))
            {
                return;
            }


            // First, if this block's block view is not selected replace any selection
            // with this block's parent.
            if (programmingCanvasModus.EditModus.Modus is Modi.SelectModi)
            {
                this.Parameter.Instruction.View.SelectView();

                // if the call above did not result in a non-selected state, quit here
                // as transitionning to param editor modus would be invalid.
                if (programmingCanvasModus.EditModus.Modus is Modi.SelectModi)
                {
                    return;
                }
            }

            // Stil don't need to edit the parameter (can't).
            // Then quit here.
            if (!programmingCanvasModus.CanTransitionTo(typeof(Modi.ParameterEditModus)))
            {
                return;
            }

            this.Parameter.Instruction.View.SelectView();
            // An active overlay is taken to mean this parameter is already being edited, so a
            // press then returns to the idle modus instead of opening another editor.
            if (!this.SelectedOverlayImage.gameObject.activeSelf)
            {
                AdornerContainerView container = this.CreateAdorner();

                if (this.Parameter is SoundFileParameter)
                {
                    // When the chosen sound changes, its resource bytes are played as a preview.
                    // The first 8 bytes are skipped, and each later byte is an unsigned 8-bit
                    // sample mapped to -1..1 (0 gives -1, 128 gives 0, 255 about 0.99). The
                    // samples play mono at 8000 Hz on the container's AudioSource after it stops
                    // whatever was playing.
                    container.SetChangeEvent((param, cont) =>
                    {
                        byte[] bytes = Managers.AppManager.Instance.EV3ResourcesManager.ResourceBytes(param.ToString(), EV3Programs.Common.AssetType.Sound);
                        float[] samples = new float[(bytes.Length - 8) / 1];
                        var i = 0;
                        while (i < samples.Length)
                        {
                            samples[i] = ((float)bytes[i + 8]) / 128.0f - 1.0f;
                            ++i;
                        }

                        AudioClip clip = AudioClip.Create(string.Empty, bytes.Length, 1, 8000, false);
                        clip.SetData(samples, 0);
                        AudioSource audioSource = cont.GetComponent<AudioSource>();
                        audioSource.Stop();
                        audioSource.clip = clip;
                        audioSource.Play();
                    });
                }

                programmingCanvasModus.EditModus.ReplaceTopModus(new Modi.ParameterEditModus(container, new GameObject[] { this.SelectedOverlayImage.gameObject }, this.Parameter.Instruction));

                // The block view is needed to be selected so that the EditBlock modus can display it correctly.
                this.Parameter.Instruction.View.SelectView();
            }
            else
            {
                programmingCanvasModus.EditModus.ReplaceTopModus(new Modi.IdleEditModus());
            }
        }

        /// <summary>
        /// Picks the adorner definition from the parameter's concrete class. These branches pass
        /// the ProgrammingCanvas position adjustment, while the last branch uses the parameter's
        /// own AdornerType and the factory's default position. EnumSetParameter is tested before
        /// the general enum type because both would match. The enum branch casts to EnumParameter,
        /// so it expects that class.
        /// </summary>
        protected virtual AdornerContainerView CreateAdorner()
        {
            AdornerContainerView container;
            if (this.Parameter is ImageFileParameter)
            {
                Managers.AppManager.Instance.AdornerViewFactory.CreateAdorner(this.transform as RectTransform, this.Parameter, (this.Parameter as ImageFileParameter).AdornerTypeDefinition, out container, AdornerContainerView.AdjustPosition.ProgrammingCanvas);
            }
            else if (this.Parameter is SoundFileParameter)
            {
                Managers.AppManager.Instance.AdornerViewFactory.CreateAdorner(this.transform as RectTransform, this.Parameter, (this.Parameter as SoundFileParameter).AdornerTypeDefinition, out container, AdornerContainerView.AdjustPosition.ProgrammingCanvas);
            }
            else if (this.Parameter is SoundRecordingParameter)
            {
                Managers.AppManager.Instance.AdornerViewFactory.CreateAdorner(this.transform as RectTransform, this.Parameter, (this.Parameter as SoundRecordingParameter).AdornerTypeDefinition, out container, AdornerContainerView.AdjustPosition.ProgrammingCanvas);
            }
            else if (this.Parameter is EnumSetParameter)
            {
                Managers.AppManager.Instance.AdornerViewFactory.CreateAdorner(this.transform as RectTransform, this.Parameter, (this.Parameter as EnumSetParameter).AdornerTypeDefinition, out container, AdornerContainerView.AdjustPosition.ProgrammingCanvas);
            }
            else if (this.Parameter.Definition.ParameterType() is BlockDefs.EnumParameterType)
            {
                Managers.AppManager.Instance.AdornerViewFactory.CreateAdorner(this.transform as RectTransform, this.Parameter, (this.Parameter as EnumParameter).AdornerTypeDefinition, out container, AdornerContainerView.AdjustPosition.ProgrammingCanvas);
            }
            else
            {
                Managers.AppManager.Instance.AdornerViewFactory.CreateAdorner(this.transform as RectTransform, this.Parameter, this.Parameter.AdornerType, out container);
            }
            return container;
        }
    }
}
