/*
 * Fits a background of ten pieces around three holes on the hardware page: one over both motor
 * ports, one over both sensor ports and one over the brick name. Initialize reads the motor,
 * sensor and name rects handed in by OverlayController and sizes MotorArea, SensorArea and
 * NameArea to them. It then builds the pieces from the edges of those three areas, narrows the
 * port-view texts to the space left of the motor hole and ends with AdjustResetButtons.
 * AdjustResetButtons lays the two reset labels over the plug updater's reset objects, matching
 * their position, size and scale.
 */
using UnityEngine;
using Managers;
using Utils;
using TMPro;

public class HardwarePageOverlay : BaseOverlay
{
    [Header("Brick Name")]
    public RectTransform NameArea;
    public RectTransform NameValue;

    public TextMeshProUGUI RenameBrickText;

    [Header("Background")]
    public RectTransform BGLeftTop;
    public RectTransform BGRightTop;
    public RectTransform BGLeftBot;
    public RectTransform BGRightBot;

    public RectTransform BGLeftMid;
    public RectTransform BGRightMid;
    public RectTransform BGTop;
    public RectTransform BGBot;
    public RectTransform BGMidUpper;
    public RectTransform BGMidLower;

    [Header("Motors and Sensors")]
    public RectTransform MotorArea;
    public RectTransform SensorArea;

    //Not really the children, but created to look like them
    [HideInInspector]
    public RectTransform LeftMotor;
    /// <summary>
    /// These motor and sensor rects, with NameValue, are set by
    /// OverlayController.LoadHardwarePageOverlay before it queues Initialize, which reads all five.
    /// </summary>
    [HideInInspector]
    public RectTransform RightMotor;
    [HideInInspector]
    public RectTransform LeftSensor;
    [HideInInspector]
    public RectTransform RightSensor;

    public TextMeshProUGUI MotorPortsViewLabel;
    public TextMeshProUGUI SensorPortsViewLabel;
    
    public TextMeshProUGUI MotorPortsViewText;
    public TextMeshProUGUI SensorPortsViewText;

    public TextMeshProUGUI ResetMotorsLabel;
    public TextMeshProUGUI ResetGyrosLabel;

    public TextMeshProUGUI ResetMotorsText;
    public TextMeshProUGUI ResetGyrosText;

    public override void Initialize()
    {
        base.Initialize();

        // The motor hole spans from LeftMotor's bottom-left x to RightMotor's top-right x and
        // takes LeftMotor's height; for motors at world x 100–160 and 220–280 the width is 280 −
        // 100 = 180. This world extent is turned into overlay units, centred on the midpoint of
        // the two motor positions and padded by 8 in each dimension.
        Vector3 left = LeftMotor.position;
        Vector3 right = RightMotor.position;
        Vector3[] corners = new Vector3[4];
        Vector3[] corners2 = new Vector3[4];
        LeftMotor.GetWorldCorners(corners);
        RightMotor.GetWorldCorners(corners2);
        Vector2 size = new Vector2(corners2[2].x - corners[0].x, corners[2].y - corners[0].y);
        size = transform.InverseTransformVector(size);
        MotorArea.position = (left + right) / 2f;
        MotorArea.AdjustLocalPositionZ(0);
        MotorArea.sizeDelta = new Vector2(size.x + 8, size.y + 8);


        // The sensor hole is fitted the same way; GetWorldCorners overwrites both reused arrays.
        left = LeftSensor.position;
        right = RightSensor.position;
        LeftSensor.GetWorldCorners(corners);
        RightSensor.GetWorldCorners(corners2);
        size = new Vector2(corners2[2].x - corners[0].x, corners[2].y - corners[0].y);
        size = transform.InverseTransformVector(size);
        SensorArea.position = (left + right) / 2f;
        SensorArea.AdjustLocalPositionZ(0);
        SensorArea.sizeDelta = new Vector2(size.x + 8, size.y + 8);

        RectTransform M = MotorArea;
        RectTransform S = SensorArea;
        RectTransform T = transform as RectTransform;
        float width = T.rect.width;
        float height = T.rect.height;

        // These are the hole edges: x1/x2 and y3/y2 are the motor area's left/right and
        // bottom/top, and x3/x4 and y1/y4 are the sensor area's. The pieces treat them as offsets
        // in the same 0..width, 0..height frame.
        float x1 = M.anchoredPosition.x + M.rect.xMin;
        float x2 = M.anchoredPosition.x + M.rect.xMax;
        float x3 = S.anchoredPosition.x + S.rect.xMin;
        float x4 = S.anchoredPosition.x + S.rect.xMax;

        float y1 = S.anchoredPosition.y + S.rect.yMin;
        float y2 = M.anchoredPosition.y + M.rect.yMax;
        float y3 = M.anchoredPosition.y + M.rect.yMin;
        float y4 = S.anchoredPosition.y + S.rect.yMax;

        //Pivots at bottom left
        BGLeftBot.pivot = Vector2.zero;
        BGRightBot.pivot = Vector2.zero;
        BGLeftTop.pivot = Vector2.zero;
        BGRightTop.pivot = Vector2.zero;

        BGLeftMid.pivot = Vector2.zero;
        BGRightMid.pivot = Vector2.zero;
        BGTop.pivot = Vector2.zero;
        BGBot.pivot = Vector2.zero;
        BGMidUpper.pivot = Vector2.zero;
        BGMidLower.pivot = Vector2.zero;

        //Position the bottom four boxes
        BGLeftBot.anchoredPosition = new Vector2(0,y1);
        // The side pieces flank the holes: 0..x3 and x4..width over the sensor row y1..y4, and
        // 0..x1 and x2..width over the motor row y3..y2.
        BGLeftBot.sizeDelta = new Vector2 (x3, y4 - y1);

        BGRightBot.anchoredPosition = new Vector2(x4, y1);
        BGRightBot.sizeDelta = new Vector2 (width - x4, y4 - y1);

        BGLeftTop.anchoredPosition = new Vector2(0, y3);
        BGLeftTop.sizeDelta = new Vector2(x1, y2 - y3);

        BGRightTop.anchoredPosition = new Vector2(x2, y3);
        BGRightTop.sizeDelta = new Vector2(width - x2, y2 - y3);
        
        //Position the horizontal bars
        BGBot.anchoredPosition = new Vector2(0, 0);
        // BGBot fills everything below the sensor hole and BGTop everything above the motor hole,
        // both across the full width.
        BGBot.sizeDelta = new Vector2(width, y1);

        BGTop.anchoredPosition = new Vector2(0, y2);
        BGTop.sizeDelta = new Vector2(width, height - y2);

        //Position name box
        NameArea.pivot = new Vector2(.5f, .5f);
        NameArea.position = NameValue.position;
        NameArea.AdjustLocalPositionZ(0);
       
        //Update size of name box, and adjust position to accomodate change in width
        NameValue.GetWorldCorners(corners);
        float nHeight = corners[2].y - corners[0].y;
        float nWidth = corners[2].x - corners[0].x;
        Vector3 localDims = NameArea.parent.InverseTransformVector(new Vector3(nWidth, nHeight, 0));
        float preWidth = localDims.x;
        NameArea.sizeDelta = new Vector2(localDims.x*1.04f, localDims.y*1.5f);
        // The box is centred at P, NameValue's x, and then moved right by half the unscaled width
        // w, so the 1.04w box spans P − 0.02w to P + 1.02w. For w = 100 that is P − 2 to P + 102,
        // a small margin around a w-wide span that starts at P.
        NameArea.anchoredPosition = NameArea.anchoredPosition + new Vector2(preWidth * .5f, 0);

        //Large Top and Bottom horinzontal boxes
        RectTransform N = NameArea;
        // xMid and yMid are the centre of the overlay's rect relative to its pivot. Adding them to
        // the name box's edges gives nx1/nx2 (left/right) and ny1/ny2 (bottom/top), which are
        // combined with width, y3 and y4 below.
        float xMid = T.rect.x + T.rect.width * .5f;
        float yMid = T.rect.y + T.rect.height * .5f;

        float nx1 = xMid + (N.anchoredPosition.x + N.rect.xMin);
        float nx2 = xMid + (N.anchoredPosition.x + N.rect.xMax);

        float ny1 = yMid + (N.anchoredPosition.y + N.rect.yMin);
        float ny2 = yMid + (N.anchoredPosition.y + N.rect.yMax);

        //Position the middle boxes
        BGLeftMid.anchoredPosition = new Vector2(0, ny1);
        // BGLeftMid and BGRightMid flank the name box at its height, BGMidLower fills y4..ny1 and
        // BGMidUpper fills ny2..y3. Those two heights stay non-negative only while the sensors,
        // the name and the motors stack upward in that order.
        BGLeftMid.sizeDelta = new Vector2(nx1, N.rect.height);

        BGRightMid.anchoredPosition = new Vector2(nx2, ny1);
        BGRightMid.sizeDelta = new Vector2(width - nx2, N.rect.height);

        BGMidLower.anchoredPosition = new Vector2(0, y4);
        BGMidLower.sizeDelta = new Vector2(width, ny1 - y4);

        BGMidUpper.anchoredPosition = new Vector2(0, ny2);
        BGMidUpper.sizeDelta = new Vector2(width, y3 - ny2);

        // The port-view texts get the room left of the motor hole, minus the Arrow child's width
        // and 5 more units, reading anchoredPosition as MotorArea's centre. A centre of 300, a
        // width of 200 and an arrow of 60 give 300 − 100 − 60 − 5 = 135.
        RectTransform Arrow = MotorArea.transform.FindChild("Arrow") as RectTransform;
        float maxMotorSensorWidth = (MotorArea.anchoredPosition.x - MotorArea.sizeDelta.x * .5f - Arrow.sizeDelta.x) - 5;
        MotorPortsViewText.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, maxMotorSensorWidth);
        SensorPortsViewText.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, maxMotorSensorWidth);

        AdjustResetButtons();
    }

    private void AdjustResetButtons()
    {
        // Each label's parent takes the world position of its reset object and that object's world
        // size in overlay units; one corners array serves both.
        HWP_PlugGfxUpdater plugUpdater = AppManager.Instance.GUIManager.HardwarePageView.plugGfxUpdater;
        Vector3[] corners = new Vector3[4];

        RectTransform resetMotorsLabelRect = ResetMotorsLabel.transform.parent as RectTransform;
        resetMotorsLabelRect.position = plugUpdater.ResetMotors.transform.position;
        resetMotorsLabelRect.AdjustLocalPositionZ(0);
        (plugUpdater.ResetMotors.transform as RectTransform).GetWorldCorners(corners);
        Vector2 size = new Vector2(corners[2].x - corners[0].x, corners[2].y - corners[0].y);
        size = transform.InverseTransformVector(size);
        resetMotorsLabelRect.sizeDelta = size;

        RectTransform resetGyrosLabelRect = ResetGyrosLabel.transform.parent as RectTransform;
        resetGyrosLabelRect.position = plugUpdater.ResetGyros.transform.position;
        resetGyrosLabelRect.AdjustLocalPositionZ(0);
        (plugUpdater.ResetGyros.transform as RectTransform).GetWorldCorners(corners);
        size = new Vector2(corners[2].x - corners[0].x, corners[2].y - corners[0].y);
        size = transform.InverseTransformVector(size);
        resetGyrosLabelRect.sizeDelta = size;

        //width and height of label matches with corresponding gameobject in HWP
        ResetMotorsLabel.transform.localScale = plugUpdater.ResetMotors.transform.lossyScale * (1 / AppManager.Instance.GUIManager.OverlayCanvas.transform.localScale.x);
        ResetGyrosLabel.transform.localScale = plugUpdater.ResetGyros.transform.lossyScale * (1 / AppManager.Instance.GUIManager.OverlayCanvas.transform.localScale.x);
    }

    protected override void LocalizeText()
    {
        base.LocalizeText();

        RenameBrickText.text = locHelper.OverlayStringDescription("HardwarePage_RenameBrick");
        
        MotorPortsViewLabel.text = locHelper.OverlayStringDescription("HardwarePage_MotorPortsView");
        SensorPortsViewLabel.text = locHelper.OverlayStringDescription("HardwarePage_SensorPortsView");

        MotorPortsViewText.text = locHelper.OverlayStringDescription("HardwarePage_MotorPortsViewTap");
        SensorPortsViewText.text = locHelper.OverlayStringDescription("HardwarePage_SensorPortsViewTap");

        ResetMotorsLabel.text = locHelper.LocalizedString("TabletStrings.HardwarePageResetMotorsLabel");
        ResetGyrosLabel.text = locHelper.LocalizedString("TabletStrings.HardwarePageResetGyrosLabel");

        ResetMotorsText.text = locHelper.OverlayStringDescription("HardwarePage_ResetMotors");
        ResetGyrosText.text = locHelper.OverlayStringDescription("HardwarePage_ResetGyros");

    }
}
