/**
 * This enum of robot names used for alert dialogs in RobotPickerController.
 */
public enum RobotName { R3PTAR, TRACK3R, EV3RSTORM, SPIK3R, GRIPP3R };
