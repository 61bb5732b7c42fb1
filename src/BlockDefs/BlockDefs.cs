/*
 * Declares the whole block catalogue as static read-only fields of one partial class: file name
 * lists for sounds and images, parameter definitions with ranges, defaults and value-to-string
 * buckets, block modes that bind those parameters to visitor calls, measurement sources and
 * conditions for sensor modes, the Wait, Loop and Switch mode menus, and the block definitions
 * collected into action, sensor and flow arrays. Data is wired upward by reference: parameters
 * feed modes, modes feed menus, and menus plus default modes feed block definitions. Static field
 * initialisers in one file run in textual order, so a field that reads a field declared below it
 * gets null instead of the object. Each mode's visit lambdas read ports and parameters by
 * position, so the order of a mode's parameter array is part of its contract with the visitors.
 */
using System;
using System.IO;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;

namespace BlockDefs
{
    public partial class BlockDefs : IBlockDefs
    {
        /// <summary>
        /// Sound entries offered by the Sound block's file parameter: p_Sound_File_Name passes this
        /// array to its SoundFileParameterType. Each SoundFileValue pairs a display name with a
        /// category string, and each category's entries form one run, with the categories
        /// themselves in alphabetical order (Animals, Colors, Communication, Expressions,
        /// Information, Mechanical, Movements, Numbers, System). readonly fixes only the array
        /// reference, not its elements, so an element replaced at run time would be seen by every
        /// holder of this shared public array.
        /// </summary>
        public static readonly SoundFileValue[] defaultSoundValuesRetail = new SoundFileValue[] {
            new SoundFileValue("Cat purr","Animals"),
            new SoundFileValue("Dog bark 1","Animals"),
            new SoundFileValue("Dog bark 2","Animals"),
            new SoundFileValue("Dog growl","Animals"),
            new SoundFileValue("Dog sniff","Animals"),
            new SoundFileValue("Dog whine","Animals"),
            new SoundFileValue("Elephant call","Animals"),
            new SoundFileValue("Insect buzz 1","Animals"),
            new SoundFileValue("Insect buzz 2","Animals"),
            new SoundFileValue("Insect chirp","Animals"),
            new SoundFileValue("Snake hiss","Animals"),
            new SoundFileValue("Snake rattle","Animals"),
            new SoundFileValue("T-rex roar","Animals"),
            new SoundFileValue("Black","Colors"),
            new SoundFileValue("Blue","Colors"),
            new SoundFileValue("Brown","Colors"),
            new SoundFileValue("Green","Colors"),
            new SoundFileValue("Red","Colors"),
            new SoundFileValue("White","Colors"),
            new SoundFileValue("Yellow","Colors"),
            new SoundFileValue("Bravo","Communication"),
            new SoundFileValue("EV3","Communication"),
            new SoundFileValue("Fantastic","Communication"),
            new SoundFileValue("Game over","Communication"),
            new SoundFileValue("Go","Communication"),
            new SoundFileValue("Good job","Communication"),
            new SoundFileValue("Good","Communication"),
            new SoundFileValue("Goodbye","Communication"),
            new SoundFileValue("Hello","Communication"),
            new SoundFileValue("Hi","Communication"),
            new SoundFileValue("LEGO","Communication"),
            new SoundFileValue("MINDSTORMS","Communication"),
            new SoundFileValue("Morning","Communication"),
            new SoundFileValue("No","Communication"),
            new SoundFileValue("Okay","Communication"),
            new SoundFileValue("Okey-dokey","Communication"),
            new SoundFileValue("Sorry","Communication"),
            new SoundFileValue("Thank you","Communication"),
            new SoundFileValue("Yes","Communication"),
            new SoundFileValue("Boing","Expressions"),
            new SoundFileValue("Boo","Expressions"),
            new SoundFileValue("Cheering","Expressions"),
            new SoundFileValue("Crunching","Expressions"),
            new SoundFileValue("Crying","Expressions"),
            new SoundFileValue("Fanfare","Expressions"),
            new SoundFileValue("Kung fu","Expressions"),
            new SoundFileValue("Laughing 1","Expressions"),
            new SoundFileValue("Laughing 2","Expressions"),
            new SoundFileValue("Magic wand","Expressions"),
            new SoundFileValue("Ouch","Expressions"),
            new SoundFileValue("Shouting","Expressions"),
            new SoundFileValue("Smack","Expressions"),
            new SoundFileValue("Sneezing","Expressions"),
            new SoundFileValue("Snoring","Expressions"),
            new SoundFileValue("Uh-oh","Expressions"),
            new SoundFileValue("Activate","Information"),
            new SoundFileValue("Analyze","Information"),
            new SoundFileValue("Backwards","Information"),
            new SoundFileValue("Color","Information"),
            new SoundFileValue("Detected","Information"),
            new SoundFileValue("Down","Information"),
            new SoundFileValue("Error alarm","Information"),
            new SoundFileValue("Error","Information"),
            new SoundFileValue("Flashing","Information"),
            new SoundFileValue("Forward","Information"),
            new SoundFileValue("Left","Information"),
            new SoundFileValue("Object","Information"),
            new SoundFileValue("Right","Information"),
            new SoundFileValue("Searching","Information"),
            new SoundFileValue("Start","Information"),
            new SoundFileValue("Stop","Information"),
            new SoundFileValue("Touch","Information"),
            new SoundFileValue("Turn","Information"),
            new SoundFileValue("Up","Information"),
            new SoundFileValue("Air release","Mechanical"),
            new SoundFileValue("Airbrake","Mechanical"),
            new SoundFileValue("Backing alert","Mechanical"),
            new SoundFileValue("Blip 1","Mechanical"),
            new SoundFileValue("Blip 2","Mechanical"),
            new SoundFileValue("Blip 3","Mechanical"),
            new SoundFileValue("Blip 4","Mechanical"),
            new SoundFileValue("Horn 1","Mechanical"),
            new SoundFileValue("Horn 2","Mechanical"),
            new SoundFileValue("Laser","Mechanical"),
            new SoundFileValue("Motor idle","Mechanical"),
            new SoundFileValue("Motor start","Mechanical"),
            new SoundFileValue("Motor stop","Mechanical"),
            new SoundFileValue("Ratchet","Mechanical"),
            new SoundFileValue("Sonar","Mechanical"),
            new SoundFileValue("Tick tack","Mechanical"),
            new SoundFileValue("Walk","Mechanical"),
            new SoundFileValue("Arm 1","Movements"),
            new SoundFileValue("Arm 2","Movements"),
            new SoundFileValue("Arm 3","Movements"),
            new SoundFileValue("Arm 4","Movements"),
            new SoundFileValue("Drop load","Movements"),
            new SoundFileValue("Lift load","Movements"),
            new SoundFileValue("Servo 1","Movements"),
            new SoundFileValue("Servo 2","Movements"),
            new SoundFileValue("Servo 3","Movements"),
            new SoundFileValue("Servo 4","Movements"),
            new SoundFileValue("Slide load","Movements"),
            new SoundFileValue("Snap","Movements"),
            new SoundFileValue("Speed down","Movements"),
            new SoundFileValue("Speed idle","Movements"),
            new SoundFileValue("Speed up","Movements"),
            new SoundFileValue("Speeding","Movements"),
            new SoundFileValue("Eight","Numbers"),
            new SoundFileValue("Five","Numbers"),
            new SoundFileValue("Four","Numbers"),
            new SoundFileValue("Nine","Numbers"),
            new SoundFileValue("One","Numbers"),
            new SoundFileValue("Seven","Numbers"),
            new SoundFileValue("Six","Numbers"),
            new SoundFileValue("Ten","Numbers"),
            new SoundFileValue("Three","Numbers"),
            new SoundFileValue("Two","Numbers"),
            new SoundFileValue("Zero","Numbers"),
            new SoundFileValue("Click","System"),
            new SoundFileValue("Confirm","System"),
            new SoundFileValue("Connect","System"),
            new SoundFileValue("Download","System"),
            new SoundFileValue("General alert","System"),
            new SoundFileValue("Overpower","System"),
            new SoundFileValue("Power down","System"),
            new SoundFileValue("Ready","System"),
            new SoundFileValue("Start up","System"),
        };

        /// <summary>
        /// Second sound list with the same categories and the same entries in the same order as
        /// defaultSoundValuesRetail. The two are separate arrays of separate SoundFileValue
        /// objects, so an entry meant for both lists has to be added to each; editing one leaves
        /// the other as it was.
        /// </summary>
        public static readonly SoundFileValue[] defaultSoundValuesEducation = new SoundFileValue[] {
            new SoundFileValue("Cat purr","Animals"),
            new SoundFileValue("Dog bark 1","Animals"),
            new SoundFileValue("Dog bark 2","Animals"),
            new SoundFileValue("Dog growl","Animals"),
            new SoundFileValue("Dog sniff","Animals"),
            new SoundFileValue("Dog whine","Animals"),
            new SoundFileValue("Elephant call","Animals"),
            new SoundFileValue("Insect buzz 1","Animals"),
            new SoundFileValue("Insect buzz 2","Animals"),
            new SoundFileValue("Insect chirp","Animals"),
            new SoundFileValue("Snake hiss","Animals"),
            new SoundFileValue("Snake rattle","Animals"),
            new SoundFileValue("T-rex roar","Animals"),
            new SoundFileValue("Black","Colors"),
            new SoundFileValue("Blue","Colors"),
            new SoundFileValue("Brown","Colors"),
            new SoundFileValue("Green","Colors"),
            new SoundFileValue("Red","Colors"),
            new SoundFileValue("White","Colors"),
            new SoundFileValue("Yellow","Colors"),
            new SoundFileValue("Bravo","Communication"),
            new SoundFileValue("EV3","Communication"),
            new SoundFileValue("Fantastic","Communication"),
            new SoundFileValue("Game over","Communication"),
            new SoundFileValue("Go","Communication"),
            new SoundFileValue("Good job","Communication"),
            new SoundFileValue("Good","Communication"),
            new SoundFileValue("Goodbye","Communication"),
            new SoundFileValue("Hello","Communication"),
            new SoundFileValue("Hi","Communication"),
            new SoundFileValue("LEGO","Communication"),
            new SoundFileValue("MINDSTORMS","Communication"),
            new SoundFileValue("Morning","Communication"),
            new SoundFileValue("No","Communication"),
            new SoundFileValue("Okay","Communication"),
            new SoundFileValue("Okey-dokey","Communication"),
            new SoundFileValue("Sorry","Communication"),
            new SoundFileValue("Thank you","Communication"),
            new SoundFileValue("Yes","Communication"),
            new SoundFileValue("Boing","Expressions"),
            new SoundFileValue("Boo","Expressions"),
            new SoundFileValue("Cheering","Expressions"),
            new SoundFileValue("Crunching","Expressions"),
            new SoundFileValue("Crying","Expressions"),
            new SoundFileValue("Fanfare","Expressions"),
            new SoundFileValue("Kung fu","Expressions"),
            new SoundFileValue("Laughing 1","Expressions"),
            new SoundFileValue("Laughing 2","Expressions"),
            new SoundFileValue("Magic wand","Expressions"),
            new SoundFileValue("Ouch","Expressions"),
            new SoundFileValue("Shouting","Expressions"),
            new SoundFileValue("Smack","Expressions"),
            new SoundFileValue("Sneezing","Expressions"),
            new SoundFileValue("Snoring","Expressions"),
            new SoundFileValue("Uh-oh","Expressions"),
            new SoundFileValue("Activate","Information"),
            new SoundFileValue("Analyze","Information"),
            new SoundFileValue("Backwards","Information"),
            new SoundFileValue("Color","Information"),
            new SoundFileValue("Detected","Information"),
            new SoundFileValue("Down","Information"),
            new SoundFileValue("Error alarm","Information"),
            new SoundFileValue("Error","Information"),
            new SoundFileValue("Flashing","Information"),
            new SoundFileValue("Forward","Information"),
            new SoundFileValue("Left","Information"),
            new SoundFileValue("Object","Information"),
            new SoundFileValue("Right","Information"),
            new SoundFileValue("Searching","Information"),
            new SoundFileValue("Start","Information"),
            new SoundFileValue("Stop","Information"),
            new SoundFileValue("Touch","Information"),
            new SoundFileValue("Turn","Information"),
            new SoundFileValue("Up","Information"),
            new SoundFileValue("Air release","Mechanical"),
            new SoundFileValue("Airbrake","Mechanical"),
            new SoundFileValue("Backing alert","Mechanical"),
            new SoundFileValue("Blip 1","Mechanical"),
            new SoundFileValue("Blip 2","Mechanical"),
            new SoundFileValue("Blip 3","Mechanical"),
            new SoundFileValue("Blip 4","Mechanical"),
            new SoundFileValue("Horn 1","Mechanical"),
            new SoundFileValue("Horn 2","Mechanical"),
            new SoundFileValue("Laser","Mechanical"),
            new SoundFileValue("Motor idle","Mechanical"),
            new SoundFileValue("Motor start","Mechanical"),
            new SoundFileValue("Motor stop","Mechanical"),
            new SoundFileValue("Ratchet","Mechanical"),
            new SoundFileValue("Sonar","Mechanical"),
            new SoundFileValue("Tick tack","Mechanical"),
            new SoundFileValue("Walk","Mechanical"),
            new SoundFileValue("Arm 1","Movements"),
            new SoundFileValue("Arm 2","Movements"),
            new SoundFileValue("Arm 3","Movements"),
            new SoundFileValue("Arm 4","Movements"),
            new SoundFileValue("Drop load","Movements"),
            new SoundFileValue("Lift load","Movements"),
            new SoundFileValue("Servo 1","Movements"),
            new SoundFileValue("Servo 2","Movements"),
            new SoundFileValue("Servo 3","Movements"),
            new SoundFileValue("Servo 4","Movements"),
            new SoundFileValue("Slide load","Movements"),
            new SoundFileValue("Snap","Movements"),
            new SoundFileValue("Speed down","Movements"),
            new SoundFileValue("Speed idle","Movements"),
            new SoundFileValue("Speed up","Movements"),
            new SoundFileValue("Speeding","Movements"),
            new SoundFileValue("Eight","Numbers"),
            new SoundFileValue("Five","Numbers"),
            new SoundFileValue("Four","Numbers"),
            new SoundFileValue("Nine","Numbers"),
            new SoundFileValue("One","Numbers"),
            new SoundFileValue("Seven","Numbers"),
            new SoundFileValue("Six","Numbers"),
            new SoundFileValue("Ten","Numbers"),
            new SoundFileValue("Three","Numbers"),
            new SoundFileValue("Two","Numbers"),
            new SoundFileValue("Zero","Numbers"),
            new SoundFileValue("Click","System"),
            new SoundFileValue("Confirm","System"),
            new SoundFileValue("Connect","System"),
            new SoundFileValue("Download","System"),
            new SoundFileValue("General alert","System"),
            new SoundFileValue("Overpower","System"),
            new SoundFileValue("Power down","System"),
            new SoundFileValue("Ready","System"),
            new SoundFileValue("Start up","System"),
        };

        /// <summary>
        /// Image entries offered by the Display block's File mode: p_Display_File_Filename hands
        /// this array to its ImageFileParameterType. Entries are ImageFileValue pairs of name and
        /// category, each category in one run (Expressions, Eyes, Information, a brand-named
        /// category, Objects, Progress, System). Numbered families such as "Bar 0" to "Bar 4",
        /// "Timer 0" to "Timer 4" and "Slider 0" to "Slider 8" are listed in increasing order
        /// within their run.
        /// </summary>
        public static readonly ImageFileValue[] defaultImageValuesRetail = new ImageFileValue[] {
            new ImageFileValue("Big smile","Expressions"),
            new ImageFileValue("Heart large","Expressions"),
            new ImageFileValue("Heart small","Expressions"),
            new ImageFileValue("Mouth 1 open","Expressions"),
            new ImageFileValue("Mouth 1 shut","Expressions"),
            new ImageFileValue("Mouth 2 open","Expressions"),
            new ImageFileValue("Mouth 2 shut","Expressions"),
            new ImageFileValue("Sad","Expressions"),
            new ImageFileValue("Sick","Expressions"),
            new ImageFileValue("Smile","Expressions"),
            new ImageFileValue("Swearing","Expressions"),
            new ImageFileValue("Talking","Expressions"),
            new ImageFileValue("Wink","Expressions"),
            new ImageFileValue("ZZZ","Expressions"),
            new ImageFileValue("Angry","Eyes"),
            new ImageFileValue("Awake","Eyes"),
            new ImageFileValue("Black eye","Eyes"),
            new ImageFileValue("Bottom left","Eyes"),
            new ImageFileValue("Bottom right","Eyes"),
            new ImageFileValue("Crazy 1","Eyes"),
            new ImageFileValue("Crazy 2","Eyes"),
            new ImageFileValue("Disappointed","Eyes"),
            new ImageFileValue("Dizzy","Eyes"),
            new ImageFileValue("Down","Eyes"),
            new ImageFileValue("Evil","Eyes"),
            new ImageFileValue("Hurt","Eyes"),
            new ImageFileValue("Knocked out","Eyes"),
            new ImageFileValue("Love","Eyes"),
            new ImageFileValue("Middle left","Eyes"),
            new ImageFileValue("Middle right","Eyes"),
            new ImageFileValue("Neutral","Eyes"),
            new ImageFileValue("Nuclear","Eyes"),
            new ImageFileValue("Pinch left","Eyes"),
            new ImageFileValue("Pinch middle","Eyes"),
            new ImageFileValue("Pinch right","Eyes"),
            new ImageFileValue("Sleeping","Eyes"),
            new ImageFileValue("Tear","Eyes"),
            new ImageFileValue("Tired left","Eyes"),
            new ImageFileValue("Tired middle","Eyes"),
            new ImageFileValue("Tired right","Eyes"),
            new ImageFileValue("Toxic","Eyes"),
            new ImageFileValue("Up","Eyes"),
            new ImageFileValue("Winking","Eyes"),
            new ImageFileValue("Accept","Information"),
            new ImageFileValue("Backward","Information"),
            new ImageFileValue("Decline","Information"),
            new ImageFileValue("Forward","Information"),
            new ImageFileValue("Left","Information"),
            new ImageFileValue("No go","Information"),
            new ImageFileValue("Question mark","Information"),
            new ImageFileValue("Right","Information"),
            new ImageFileValue("Stop 1","Information"),
            new ImageFileValue("Stop 2","Information"),
            new ImageFileValue("Thumbs down","Information"),
            new ImageFileValue("Thumbs up","Information"),
            new ImageFileValue("Warning","Information"),
            new ImageFileValue("Color sensor","LEGO"),
            new ImageFileValue("EV3 icon","LEGO"),
            new ImageFileValue("EV3","LEGO"),
            new ImageFileValue("Gyro sensor","LEGO"),
            new ImageFileValue("IR beacon","LEGO"),
            new ImageFileValue("IR sensor","LEGO"),
            new ImageFileValue("LEGO","LEGO"),
            new ImageFileValue("Large motor","LEGO"),
            new ImageFileValue("MINDSTORMS","LEGO"),
            new ImageFileValue("Medium motor","LEGO"),
            new ImageFileValue("Sound sensor","LEGO"),
            new ImageFileValue("Temp sensor","LEGO"),
            new ImageFileValue("Touch sensor","LEGO"),
            new ImageFileValue("US sensor","LEGO"),
            new ImageFileValue("Bomb","Objects"),
            new ImageFileValue("Boom","Objects"),
            new ImageFileValue("Fire","Objects"),
            new ImageFileValue("Flowers","Objects"),
            new ImageFileValue("Forest","Objects"),
            new ImageFileValue("Light off","Objects"),
            new ImageFileValue("Light on","Objects"),
            new ImageFileValue("Lightning","Objects"),
            new ImageFileValue("Night","Objects"),
            new ImageFileValue("Pirate","Objects"),
            new ImageFileValue("Snow","Objects"),
            new ImageFileValue("Target","Objects"),
            new ImageFileValue("Bar 0","Progress"),
            new ImageFileValue("Bar 1","Progress"),
            new ImageFileValue("Bar 2","Progress"),
            new ImageFileValue("Bar 3","Progress"),
            new ImageFileValue("Bar 4","Progress"),
            new ImageFileValue("Dial 0","Progress"),
            new ImageFileValue("Dial 1","Progress"),
            new ImageFileValue("Dial 2","Progress"),
            new ImageFileValue("Dial 3","Progress"),
            new ImageFileValue("Dial 4","Progress"),
            new ImageFileValue("Dots 0","Progress"),
            new ImageFileValue("Dots 1","Progress"),
            new ImageFileValue("Dots 2","Progress"),
            new ImageFileValue("Dots 3","Progress"),
            new ImageFileValue("Hourglass 0","Progress"),
            new ImageFileValue("Hourglass 1","Progress"),
            new ImageFileValue("Hourglass 2","Progress"),
            new ImageFileValue("Timer 0","Progress"),
            new ImageFileValue("Timer 1","Progress"),
            new ImageFileValue("Timer 2","Progress"),
            new ImageFileValue("Timer 3","Progress"),
            new ImageFileValue("Timer 4","Progress"),
            new ImageFileValue("Water level 0","Progress"),
            new ImageFileValue("Water level 1","Progress"),
            new ImageFileValue("Water level 2","Progress"),
            new ImageFileValue("Water level 3","Progress"),
            new ImageFileValue("Accept 1","System"),
            new ImageFileValue("Accept 2","System"),
            new ImageFileValue("Alert","System"),
            new ImageFileValue("Box","System"),
            new ImageFileValue("Busy 0","System"),
            new ImageFileValue("Busy 1","System"),
            new ImageFileValue("Decline 1","System"),
            new ImageFileValue("Decline 2","System"),
            new ImageFileValue("Dot empty","System"),
            new ImageFileValue("Dot full","System"),
            new ImageFileValue("EV3 small","System"),
            new ImageFileValue("Play","System"),
            new ImageFileValue("Slider 0","System"),
            new ImageFileValue("Slider 1","System"),
            new ImageFileValue("Slider 2","System"),
            new ImageFileValue("Slider 3","System"),
            new ImageFileValue("Slider 4","System"),
            new ImageFileValue("Slider 5","System"),
            new ImageFileValue("Slider 6","System"),
            new ImageFileValue("Slider 7","System"),
            new ImageFileValue("Slider 8","System"),
        };

        /// <summary>
        /// Image list that matches defaultImageValuesRetail entry for entry through the Progress
        /// category and ends there; it has none of the System entries ("Accept 1" to "Slider 8")
        /// that close the retail list. Like the sound lists, it is a separate array, so edits to
        /// one image list do not carry over to the other.
        /// </summary>
        public static readonly ImageFileValue[] defaultImageValuesEducation = new ImageFileValue[] {
            new ImageFileValue("Big smile","Expressions"),
            new ImageFileValue("Heart large","Expressions"),
            new ImageFileValue("Heart small","Expressions"),
            new ImageFileValue("Mouth 1 open","Expressions"),
            new ImageFileValue("Mouth 1 shut","Expressions"),
            new ImageFileValue("Mouth 2 open","Expressions"),
            new ImageFileValue("Mouth 2 shut","Expressions"),
            new ImageFileValue("Sad","Expressions"),
            new ImageFileValue("Sick","Expressions"),
            new ImageFileValue("Smile","Expressions"),
            new ImageFileValue("Swearing","Expressions"),
            new ImageFileValue("Talking","Expressions"),
            new ImageFileValue("Wink","Expressions"),
            new ImageFileValue("ZZZ","Expressions"),
            new ImageFileValue("Angry","Eyes"),
            new ImageFileValue("Awake","Eyes"),
            new ImageFileValue("Black eye","Eyes"),
            new ImageFileValue("Bottom left","Eyes"),
            new ImageFileValue("Bottom right","Eyes"),
            new ImageFileValue("Crazy 1","Eyes"),
            new ImageFileValue("Crazy 2","Eyes"),
            new ImageFileValue("Disappointed","Eyes"),
            new ImageFileValue("Dizzy","Eyes"),
            new ImageFileValue("Down","Eyes"),
            new ImageFileValue("Evil","Eyes"),
            new ImageFileValue("Hurt","Eyes"),
            new ImageFileValue("Knocked out","Eyes"),
            new ImageFileValue("Love","Eyes"),
            new ImageFileValue("Middle left","Eyes"),
            new ImageFileValue("Middle right","Eyes"),
            new ImageFileValue("Neutral","Eyes"),
            new ImageFileValue("Nuclear","Eyes"),
            new ImageFileValue("Pinch left","Eyes"),
            new ImageFileValue("Pinch middle","Eyes"),
            new ImageFileValue("Pinch right","Eyes"),
            new ImageFileValue("Sleeping","Eyes"),
            new ImageFileValue("Tear","Eyes"),
            new ImageFileValue("Tired left","Eyes"),
            new ImageFileValue("Tired middle","Eyes"),
            new ImageFileValue("Tired right","Eyes"),
            new ImageFileValue("Toxic","Eyes"),
            new ImageFileValue("Up","Eyes"),
            new ImageFileValue("Winking","Eyes"),
            new ImageFileValue("Accept","Information"),
            new ImageFileValue("Backward","Information"),
            new ImageFileValue("Decline","Information"),
            new ImageFileValue("Forward","Information"),
            new ImageFileValue("Left","Information"),
            new ImageFileValue("No go","Information"),
            new ImageFileValue("Question mark","Information"),
            new ImageFileValue("Right","Information"),
            new ImageFileValue("Stop 1","Information"),
            new ImageFileValue("Stop 2","Information"),
            new ImageFileValue("Thumbs down","Information"),
            new ImageFileValue("Thumbs up","Information"),
            new ImageFileValue("Warning","Information"),
            new ImageFileValue("Color sensor","LEGO"),
            new ImageFileValue("EV3 icon","LEGO"),
            new ImageFileValue("EV3","LEGO"),
            new ImageFileValue("Gyro sensor","LEGO"),
            new ImageFileValue("IR beacon","LEGO"),
            new ImageFileValue("IR sensor","LEGO"),
            new ImageFileValue("LEGO","LEGO"),
            new ImageFileValue("Large motor","LEGO"),
            new ImageFileValue("MINDSTORMS","LEGO"),
            new ImageFileValue("Medium motor","LEGO"),
            new ImageFileValue("Sound sensor","LEGO"),
            new ImageFileValue("Temp sensor","LEGO"),
            new ImageFileValue("Touch sensor","LEGO"),
            new ImageFileValue("US sensor","LEGO"),
            new ImageFileValue("Bomb","Objects"),
            new ImageFileValue("Boom","Objects"),
            new ImageFileValue("Fire","Objects"),
            new ImageFileValue("Flowers","Objects"),
            new ImageFileValue("Forest","Objects"),
            new ImageFileValue("Light off","Objects"),
            new ImageFileValue("Light on","Objects"),
            new ImageFileValue("Lightning","Objects"),
            new ImageFileValue("Night","Objects"),
            new ImageFileValue("Pirate","Objects"),
            new ImageFileValue("Snow","Objects"),
            new ImageFileValue("Target","Objects"),
            new ImageFileValue("Bar 0","Progress"),
            new ImageFileValue("Bar 1","Progress"),
            new ImageFileValue("Bar 2","Progress"),
            new ImageFileValue("Bar 3","Progress"),
            new ImageFileValue("Bar 4","Progress"),
            new ImageFileValue("Dial 0","Progress"),
            new ImageFileValue("Dial 1","Progress"),
            new ImageFileValue("Dial 2","Progress"),
            new ImageFileValue("Dial 3","Progress"),
            new ImageFileValue("Dial 4","Progress"),
            new ImageFileValue("Dots 0","Progress"),
            new ImageFileValue("Dots 1","Progress"),
            new ImageFileValue("Dots 2","Progress"),
            new ImageFileValue("Dots 3","Progress"),
            new ImageFileValue("Hourglass 0","Progress"),
            new ImageFileValue("Hourglass 1","Progress"),
            new ImageFileValue("Hourglass 2","Progress"),
            new ImageFileValue("Timer 0","Progress"),
            new ImageFileValue("Timer 1","Progress"),
            new ImageFileValue("Timer 2","Progress"),
            new ImageFileValue("Timer 3","Progress"),
            new ImageFileValue("Timer 4","Progress"),
            new ImageFileValue("Water level 0","Progress"),
            new ImageFileValue("Water level 1","Progress"),
            new ImageFileValue("Water level 2","Progress"),
            new ImageFileValue("Water level 3","Progress"),
        };

        /// <summary>
        /// Port parameter of every MediumMotor mode. ONE_OUTPUT_PORT matches the mode lambdas,
        /// which read and write only ports[0], and "1.A" is the default port string. Like every
        /// port parameter in this file it is ParameterVisibility.SPECIAL, and it goes to the
        /// BlockModeDefinition constructor as a separate argument, so it never takes a slot in the
        /// parameters array and the parameter indices start at 0 without it.
        /// </summary>
        public static readonly IPortParameterDefinition p_MediumMotor_MotorPort = new PortParameterDefinition(ParameterID.MOTOR_PORT, "MotorPort", "MediumMotor", new MyPortParameterType(string.Empty, PortParameterCardinality.ONE_OUTPUT_PORT, "1.A"), ParameterVisibility.SPECIAL);
        /// <summary>
        /// Brake-or-coast choice at the end of a MediumMotor run. The first flag is true, as for
        /// every "Boolean" enum here; "True" is named "Brake" and "False" "Coast", each with its
        /// own suffix string. Although the type name is "Boolean", the mode lambdas unbox this
        /// parameter with (int), so the object in the parameters array must be a boxed int; a boxed
        /// bool would throw InvalidCastException at that cast.
        /// </summary>
        public static readonly IParameterDefinition p_MediumMotor_BrakeAtEnd = new ParameterDefinition(ParameterID.BRAKE_AT_END, "Brake At End", "MediumMotor", new MyEnumParameterType("Boolean", true, false, "Identification_BrakeAtEnd", null, 0, 0,
            new EnumValue("Brake", "True", "_Brake"),
            new EnumValue("Coast", "False", "_Coast")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Speed from -100 to 100 with two defaults, 50 and 75, and a vertical slider widget. The
        /// mapping group has its flag false and ParameterID.COUNT as key, and a single mapping
        /// whose selector range is the point 0, so the speed alone picks one of nine strings. Each
        /// Range reads bound, included, bound, included; here lower bounds are included: 50 lies in
        /// [35, 65) and gives "_Plus50", exactly 10 gives "_Plus25", -10 gives "_0", and anything
        /// under -85 gives "_Minus100". "Single" is the .NET name of float, matching the (float)
        /// casts.
        /// </summary>
        public static readonly IParameterDefinition p_MediumMotor_Speed = new ParameterDefinition(ParameterID.SPEED, "Speed", "MediumMotor", new FloatNumericParameterType("Single", false, -100f, 100f, 50f, 75f, "SliderVertical.custom", new FloatStringMappingGroup("Identification_Speed", false, ParameterID.COUNT,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -85f, false), "_Minus100"), new RangeStringValue(new Range(-85f, true, -65f, false), "_Minus75"), new RangeStringValue(new Range(-65f, true, -35f, false), "_Minus50"), new RangeStringValue(new Range(-35f, true, -10f, false), "_Minus25"), new RangeStringValue(new Range(-10f, true, 10f, false), "_0"), new RangeStringValue(new Range(10f, true, 35f, false), "_Plus25"), new RangeStringValue(new Range(35f, true, 65f, false), "_Plus50"), new RangeStringValue(new Range(65f, true, 85f, false), "_Plus75"), new RangeStringValue(new Range(85f, true, float.PositiveInfinity, true), "_Plus100"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Run time for the MediumMotor Time mode: any float from 0 up to positive infinity,
        /// default 1 for both defaults. Its mapping group carries only the "Identification_Time"
        /// key and no mappings, so unlike Speed or Degrees it defines no value buckets. It is slot
        /// 1 of m_MediumMotor_Time, read with a (float) cast.
        /// </summary>
        public static readonly IParameterDefinition p_MediumMotor_Seconds = new ParameterDefinition(ParameterID.SECONDS, "Seconds", "MediumMotor", new FloatNumericParameterType("Single", false, 0f, float.PositiveInfinity, 1f, 1f, "default", new FloatStringMappingGroup("Identification_Time")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Angle for the MediumMotor Degrees mode, unbounded both ways, default 360. The single
        /// mapping buckets in 45-degree steps: exactly 0 gives "_0"; negative values use
        /// lower-inclusive ranges such as [-112, -67) for "_Minus90", positive values
        /// upper-inclusive ones such as (67, 112] for "_Plus90". So 100 gives "_Plus90", -100 gives
        /// "_Minus90", and values within 22 of zero on either side give "_0". The outermost
        /// "_Minus360" and "_Plus360" ranges start at 314 in size and reach to infinity.
        /// </summary>
        public static readonly IParameterDefinition p_MediumMotor_Degrees = new ParameterDefinition(ParameterID.DEGREES, "Degrees", "MediumMotor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 360f, 360f, "default", new FloatStringMappingGroup("Identification_DegreesAngle", false, ParameterID.COUNT,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(0f, true, 0f, true), "_0"), new RangeStringValue(new Range(float.NegativeInfinity, true, -314f, false), "_Minus360"), new RangeStringValue(new Range(-337f, true, -292f, false), "_Minus315"), new RangeStringValue(new Range(-292f, true, -247f, false), "_Minus270"), new RangeStringValue(new Range(-247f, true, -202f, false), "_Minus225"), new RangeStringValue(new Range(-202f, true, -157f, false), "_Minus180"), new RangeStringValue(new Range(-157f, true, -112f, false), "_Minus135"), new RangeStringValue(new Range(-112f, true, -67f, false), "_Minus90"), new RangeStringValue(new Range(-67f, true, -22f, false), "_Minus45"), new RangeStringValue(new Range(-22f, true, 0f, false), "_0"), new RangeStringValue(new Range(0f, false, 22f, true), "_0"), new RangeStringValue(new Range(22f, false, 67f, true), "_Plus45"), new RangeStringValue(new Range(67f, false, 112f, true), "_Plus90"), new RangeStringValue(new Range(112f, false, 157f, true), "_Plus135"), new RangeStringValue(new Range(157f, false, 202f, true), "_Plus180"), new RangeStringValue(new Range(202f, false, 247f, true), "_Plus225"), new RangeStringValue(new Range(247f, false, 292f, true), "_Plus270"), new RangeStringValue(new Range(292f, false, 337f, true), "_Plus315"), new RangeStringValue(new Range(314f, false, float.PositiveInfinity, true), "_Plus360"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Number of rotations for the MediumMotor Rotations mode: unbounded float, default 1, and
        /// like Seconds no value buckets, only the "Identification_NumberRotations" key.
        /// m_MediumMotor_Rotations, which reads it at slot 1, is the mode passed as the MediumMotor
        /// block's default in ACTION_BLOCK_TYPES.
        /// </summary>
        public static readonly IParameterDefinition p_MediumMotor_Rotations = new ParameterDefinition(ParameterID.ROTATIONS, "Rotations", "MediumMotor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 1f, 1f, "default", new FloatStringMappingGroup("Identification_NumberRotations")), ParameterVisibility.NORMAL);

        /// <summary>
        /// Port parameter of the Motor modes, with the same shape as p_MediumMotor_MotorPort but
        /// block name "Motor" and default "1.D". The two are separate objects, so a change to one
        /// port definition leaves the other unchanged; the Motor lambdas likewise read and write
        /// only ports[0].
        /// </summary>
        public static readonly IPortParameterDefinition p_Motor_MotorPort = new PortParameterDefinition(ParameterID.MOTOR_PORT, "MotorPort", "Motor", new MyPortParameterType(string.Empty, PortParameterCardinality.ONE_OUTPUT_PORT, "1.D"), ParameterVisibility.SPECIAL);
        /// <summary>
        /// Brake-or-coast choice for Motor modes, a separate copy of the MediumMotor definition
        /// under block name "Motor". The same unboxing rule holds: m_Motor_Stop reads it at slot 0
        /// and the Time, Degrees and Rotations modes at slot 2, each with an (int) cast, so it must
        /// be stored as a boxed int.
        /// </summary>
        public static readonly IParameterDefinition p_Motor_BrakeAtEnd = new ParameterDefinition(ParameterID.BRAKE_AT_END, "Brake At End", "Motor", new MyEnumParameterType("Boolean", true, false, "Identification_BrakeAtEnd", null, 0, 0,
            new EnumValue("Brake", "True", "_Brake"),
            new EnumValue("Coast", "False", "_Coast")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Speed for Motor modes with the same -100 to 100 range, defaults 50 and 75, slider and
        /// nine lower-inclusive buckets as p_MediumMotor_Speed. Worked example: -70 lies in [-85,
        /// -65) and gives "_Minus75"; -85 itself also lands there because that bucket includes its
        /// lower bound, while -85.1 gives "_Minus100". It is slot 0 of every Motor mode that moves.
        /// </summary>
        public static readonly IParameterDefinition p_Motor_Speed = new ParameterDefinition(ParameterID.SPEED, "Speed", "Motor", new FloatNumericParameterType("Single", false, -100f, 100f, 50f, 75f, "SliderVertical.custom", new FloatStringMappingGroup("Identification_Speed", false, ParameterID.COUNT,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -85f, false), "_Minus100"), new RangeStringValue(new Range(-85f, true, -65f, false), "_Minus75"), new RangeStringValue(new Range(-65f, true, -35f, false), "_Minus50"), new RangeStringValue(new Range(-35f, true, -10f, false), "_Minus25"), new RangeStringValue(new Range(-10f, true, 10f, false), "_0"), new RangeStringValue(new Range(10f, true, 35f, false), "_Plus25"), new RangeStringValue(new Range(35f, true, 65f, false), "_Plus50"), new RangeStringValue(new Range(65f, true, 85f, false), "_Plus75"), new RangeStringValue(new Range(85f, true, float.PositiveInfinity, true), "_Plus100"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Seconds for the Motor Time mode: non-negative, default 1, no value buckets. It is the
        /// second entry of m_Motor_Time's parameter array, so both lambdas read and write it as
        /// parameters[1]; moving it in that array without changing the lambdas would hand the
        /// visitor the wrong value as seconds.
        /// </summary>
        public static readonly IParameterDefinition p_Motor_Time_Seconds = new ParameterDefinition(ParameterID.SECONDS, "Seconds", "Motor", new FloatNumericParameterType("Single", false, 0f, float.PositiveInfinity, 1f, 1f, "default", new FloatStringMappingGroup("Identification_Time")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Degrees for the Motor Degrees mode, with the same ranges as p_MediumMotor_Degrees.
        /// Worked example: -20 lies in [-22, 0) and gives "_0", 22 lies in (0, 22] and also gives
        /// "_0", and 0 matches the point range [0, 0]; so every value from -22 up to 22 shares the
        /// zero string, and 22.5 moves to "_Plus45".
        /// </summary>
        public static readonly IParameterDefinition p_Motor_Degrees_Degrees = new ParameterDefinition(ParameterID.DEGREES, "Degrees", "Motor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 360f, 360f, "default", new FloatStringMappingGroup("Identification_DegreesAngle", false, ParameterID.COUNT,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(0f, true, 0f, true), "_0"), new RangeStringValue(new Range(float.NegativeInfinity, true, -314f, false), "_Minus360"), new RangeStringValue(new Range(-337f, true, -292f, false), "_Minus315"), new RangeStringValue(new Range(-292f, true, -247f, false), "_Minus270"), new RangeStringValue(new Range(-247f, true, -202f, false), "_Minus225"), new RangeStringValue(new Range(-202f, true, -157f, false), "_Minus180"), new RangeStringValue(new Range(-157f, true, -112f, false), "_Minus135"), new RangeStringValue(new Range(-112f, true, -67f, false), "_Minus90"), new RangeStringValue(new Range(-67f, true, -22f, false), "_Minus45"), new RangeStringValue(new Range(-22f, true, 0f, false), "_0"), new RangeStringValue(new Range(0f, false, 22f, true), "_0"), new RangeStringValue(new Range(22f, false, 67f, true), "_Plus45"), new RangeStringValue(new Range(67f, false, 112f, true), "_Plus90"), new RangeStringValue(new Range(112f, false, 157f, true), "_Plus135"), new RangeStringValue(new Range(157f, false, 202f, true), "_Plus180"), new RangeStringValue(new Range(202f, false, 247f, true), "_Plus225"), new RangeStringValue(new Range(247f, false, 292f, true), "_Plus270"), new RangeStringValue(new Range(292f, false, 337f, true), "_Plus315"), new RangeStringValue(new Range(314f, false, float.PositiveInfinity, true), "_Plus360"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Rotations for the Motor Rotations mode: unbounded, default 1, no value buckets. It sits
        /// at slot 1 of m_Motor_Rotations, between Speed at 0 and Brake At End at 2, and that mode
        /// is the Motor block's default.
        /// </summary>
        public static readonly IParameterDefinition p_Motor_Rotations_Rotations = new ParameterDefinition(ParameterID.ROTATIONS, "Rotations", "Motor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 1f, 1f, "default", new FloatStringMappingGroup("Identification_NumberRotations")), ParameterVisibility.NORMAL);

        /// <summary>
        /// Port parameter for Move with TWO_OUTPUT_PORTS and default "1.B+C". Move lambdas read
        /// ports[0] and ports[1] as two separate strings and write both back through out arguments,
        /// so the ports array handed to them must hold at least two elements; with only one, the
        /// indexer throws IndexOutOfRangeException.
        /// </summary>
        public static readonly IPortParameterDefinition p_Move_Ports = new PortParameterDefinition(ParameterID.PORTS, "Ports", "Move", new MyPortParameterType(string.Empty, PortParameterCardinality.TWO_OUTPUT_PORTS, "1.B+C"), ParameterVisibility.SPECIAL);
        /// <summary>
        /// Brake-or-coast choice for Move modes, unboxed as int. Its slot depends on the mode: it
        /// is the only parameter of m_Move_Stop (slot 0) and the last of the Time, Degrees and
        /// Rotations modes (slot 3), after Steering, Speed and the amount.
        /// </summary>
        public static readonly IParameterDefinition p_Move_BrakeAtEnd = new ParameterDefinition(ParameterID.BRAKE_AT_END, "Brake At End", "Move", new MyEnumParameterType("Boolean", true, false, "Identification_BrakeAtEnd", null, 0, 0,
            new EnumValue("Brake", "True", "_Brake"),
            new EnumValue("Coast", "False", "_Coast")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Steering from -100 to 100, default 0, on a horizontal slider. Unlike Speed, the group's
        /// flag is true and its key is ParameterID.SPEED: each mapping's first Range selects by the
        /// speed value, negative speed choosing the "_Backward_" strings and zero or above the
        /// "_Forward_" ones. Within a set, steering is bucketed at plus or minus 5.5, 36.5, 62.5
        /// and 94.5 with lower bounds included. Example: speed 50 and steering -40 select the
        /// forward set and [-62.5, -36.5), giving "_Forward_-2"; steering 0 gives "_Forward_0".
        /// </summary>
        public static readonly IParameterDefinition p_Move_Steering = new ParameterDefinition(ParameterID.STEERING, "Steering", "Move", new FloatNumericParameterType("Single", false, -100f, 100f, 0f, 0f, "SliderHorizontal.custom", new FloatStringMappingGroup("Identification_Steering", true, ParameterID.SPEED,
            new FloatStringMapping(new Range(float.NegativeInfinity, true, 0f, false), new RangeStringValue(new Range(float.NegativeInfinity, true, -94.5f, false), "_Backward_-4"), new RangeStringValue(new Range(-94.5f, true, -62.5f, false), "_Backward_-3"), new RangeStringValue(new Range(-62.5f, true, -36.5f, false), "_Backward_-2"), new RangeStringValue(new Range(-36.5f, true, -5.5f, false), "_Backward_-1"), new RangeStringValue(new Range(-5.5f, true, 5.5f, false), "_Backward_0"), new RangeStringValue(new Range(5.5f, true, 36.5f, false), "_Backward_+1"), new RangeStringValue(new Range(36.5f, true, 62.5f, false), "_Backward_+2"), new RangeStringValue(new Range(62.5f, true, 94.5f, false), "_Backward_+3"), new RangeStringValue(new Range(94.5f, true, float.PositiveInfinity, true), "_Backward_+4")),
            new FloatStringMapping(new Range(0f, true, float.PositiveInfinity, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -94.5f, false), "_Forward_-4"), new RangeStringValue(new Range(-94.5f, true, -62.5f, false), "_Forward_-3"), new RangeStringValue(new Range(-62.5f, true, -36.5f, false), "_Forward_-2"), new RangeStringValue(new Range(-36.5f, true, -5.5f, false), "_Forward_-1"), new RangeStringValue(new Range(-5.5f, true, 5.5f, false), "_Forward_0"), new RangeStringValue(new Range(5.5f, true, 36.5f, false), "_Forward_+1"), new RangeStringValue(new Range(36.5f, true, 62.5f, false), "_Forward_+2"), new RangeStringValue(new Range(62.5f, true, 94.5f, false), "_Forward_+3"), new RangeStringValue(new Range(94.5f, true, float.PositiveInfinity, true), "_Forward_+4"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Speed for Move modes, same range, defaults and nine buckets as the motor speeds; slot 1
        /// in every moving Move mode, right after Steering. Its ParameterID, SPEED, is the one
        /// p_Move_Steering's mapping group keys on, so a speed of -1 makes the steering strings
        /// switch to the "_Backward_" set even though the speed's own bucket is still "_0".
        /// </summary>
        public static readonly IParameterDefinition p_Move_Speed = new ParameterDefinition(ParameterID.SPEED, "Speed", "Move", new FloatNumericParameterType("Single", false, -100f, 100f, 50f, 75f, "SliderVertical.custom", new FloatStringMappingGroup("Identification_Speed", false, ParameterID.COUNT,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -85f, false), "_Minus100"), new RangeStringValue(new Range(-85f, true, -65f, false), "_Minus75"), new RangeStringValue(new Range(-65f, true, -35f, false), "_Minus50"), new RangeStringValue(new Range(-35f, true, -10f, false), "_Minus25"), new RangeStringValue(new Range(-10f, true, 10f, false), "_0"), new RangeStringValue(new Range(10f, true, 35f, false), "_Plus25"), new RangeStringValue(new Range(35f, true, 65f, false), "_Plus50"), new RangeStringValue(new Range(65f, true, 85f, false), "_Plus75"), new RangeStringValue(new Range(85f, true, float.PositiveInfinity, true), "_Plus100"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Seconds for the Move Time mode: non-negative, default 1, no value buckets. It is slot 2
        /// of m_Move_Time, after Steering and Speed and before Brake At End, and is read with a
        /// (float) cast.
        /// </summary>
        public static readonly IParameterDefinition p_Move_Seconds = new ParameterDefinition(ParameterID.SECONDS, "Seconds", "Move", new FloatNumericParameterType("Single", false, 0f, float.PositiveInfinity, 1f, 1f, "default", new FloatStringMappingGroup("Identification_Time")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Degrees for the Move Degrees mode, with the same 45-degree buckets as the motor Degrees
        /// definitions. Example: 200 lies in (157, 202] and gives "_Plus180"; 202 is still in that
        /// range because its upper bound is included, and 202.5 moves on to "_Plus225". Slot 2 of
        /// m_Move_Degrees.
        /// </summary>
        public static readonly IParameterDefinition p_Move_Degrees = new ParameterDefinition(ParameterID.DEGREES, "Degrees", "Move", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 360f, 360f, "default", new FloatStringMappingGroup("Identification_DegreesAngle", false, ParameterID.COUNT,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(0f, true, 0f, true), "_0"), new RangeStringValue(new Range(float.NegativeInfinity, true, -314f, false), "_Minus360"), new RangeStringValue(new Range(-337f, true, -292f, false), "_Minus315"), new RangeStringValue(new Range(-292f, true, -247f, false), "_Minus270"), new RangeStringValue(new Range(-247f, true, -202f, false), "_Minus225"), new RangeStringValue(new Range(-202f, true, -157f, false), "_Minus180"), new RangeStringValue(new Range(-157f, true, -112f, false), "_Minus135"), new RangeStringValue(new Range(-112f, true, -67f, false), "_Minus90"), new RangeStringValue(new Range(-67f, true, -22f, false), "_Minus45"), new RangeStringValue(new Range(-22f, true, 0f, false), "_0"), new RangeStringValue(new Range(0f, false, 22f, true), "_0"), new RangeStringValue(new Range(22f, false, 67f, true), "_Plus45"), new RangeStringValue(new Range(67f, false, 112f, true), "_Plus90"), new RangeStringValue(new Range(112f, false, 157f, true), "_Plus135"), new RangeStringValue(new Range(157f, false, 202f, true), "_Plus180"), new RangeStringValue(new Range(202f, false, 247f, true), "_Plus225"), new RangeStringValue(new Range(247f, false, 292f, true), "_Plus270"), new RangeStringValue(new Range(292f, false, 337f, true), "_Plus315"), new RangeStringValue(new Range(314f, false, float.PositiveInfinity, true), "_Plus360"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Rotations for the Move Rotations mode: unbounded, default 1, no value buckets.
        /// m_Move_Rotations, which reads it at slot 2, is the mode passed as the Move block's
        /// default.
        /// </summary>
        public static readonly IParameterDefinition p_Move_Rotations = new ParameterDefinition(ParameterID.ROTATIONS, "Rotations", "Move", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 1f, 1f, "default", new FloatStringMappingGroup("Identification_NumberRotations")), ParameterVisibility.NORMAL);

        /// <summary>
        /// Two-port parameter for MoveTank, default "1.B+C" like Move, and equally
        /// ParameterVisibility.SPECIAL. MoveTank lambdas also read ports[0] and ports[1] and write
        /// both back, so they need a ports array of length two or more.
        /// </summary>
        public static readonly IPortParameterDefinition p_MoveTank_Ports = new PortParameterDefinition(ParameterID.PORTS, "Ports", "MoveTank", new MyPortParameterType(string.Empty, PortParameterCardinality.TWO_OUTPUT_PORTS, "1.B+C"), ParameterVisibility.SPECIAL);
        /// <summary>
        /// Brake-or-coast choice for MoveTank modes, unboxed as int: the only parameter of
        /// m_MoveTank_Stop and slot 3 of the Time, Degrees and Rotations modes, after the two
        /// speeds and the amount.
        /// </summary>
        public static readonly IParameterDefinition p_MoveTank_BrakeAtEnd = new ParameterDefinition(ParameterID.BRAKE_AT_END, "Brake At End", "MoveTank", new MyEnumParameterType("Boolean", true, false, "Identification_BrakeAtEnd", null, 0, 0,
            new EnumValue("Brake", "True", "_Brake"),
            new EnumValue("Coast", "False", "_Coast")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Left speed for MoveTank, with the same range, defaults and buckets as the other speeds
        /// but its own ParameterID, SPEED_LEFT. It is slot 0 of every MoveTank mode that moves, so
        /// the lambdas pass parameters[0] to the visitor as the left speed and store the visitor's
        /// speedLeft there.
        /// </summary>
        public static readonly IParameterDefinition p_MoveTank_SpeedLeft = new ParameterDefinition(ParameterID.SPEED_LEFT, "Speed Left", "MoveTank", new FloatNumericParameterType("Single", false, -100f, 100f, 50f, 75f, "SliderVertical.custom", new FloatStringMappingGroup("Identification_Speed", false, ParameterID.COUNT,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -85f, false), "_Minus100"), new RangeStringValue(new Range(-85f, true, -65f, false), "_Minus75"), new RangeStringValue(new Range(-65f, true, -35f, false), "_Minus50"), new RangeStringValue(new Range(-35f, true, -10f, false), "_Minus25"), new RangeStringValue(new Range(-10f, true, 10f, false), "_0"), new RangeStringValue(new Range(10f, true, 35f, false), "_Plus25"), new RangeStringValue(new Range(35f, true, 65f, false), "_Plus50"), new RangeStringValue(new Range(65f, true, 85f, false), "_Plus75"), new RangeStringValue(new Range(85f, true, float.PositiveInfinity, true), "_Plus100"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Right speed, ParameterID.SPEED_RIGHT, at slot 1 right after the left speed. Swapping the
        /// two entries in a mode's array without swapping the lambda indices would hand each speed
        /// to the other side. Bucket example: 90 lies in [85, infinity] and gives "_Plus100"; 84.9
        /// gives "_Plus75".
        /// </summary>
        public static readonly IParameterDefinition p_MoveTank_SpeedRight = new ParameterDefinition(ParameterID.SPEED_RIGHT, "Speed Right", "MoveTank", new FloatNumericParameterType("Single", false, -100f, 100f, 50f, 75f, "SliderVertical.custom", new FloatStringMappingGroup("Identification_Speed", false, ParameterID.COUNT,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -85f, false), "_Minus100"), new RangeStringValue(new Range(-85f, true, -65f, false), "_Minus75"), new RangeStringValue(new Range(-65f, true, -35f, false), "_Minus50"), new RangeStringValue(new Range(-35f, true, -10f, false), "_Minus25"), new RangeStringValue(new Range(-10f, true, 10f, false), "_0"), new RangeStringValue(new Range(10f, true, 35f, false), "_Plus25"), new RangeStringValue(new Range(35f, true, 65f, false), "_Plus50"), new RangeStringValue(new Range(65f, true, 85f, false), "_Plus75"), new RangeStringValue(new Range(85f, true, float.PositiveInfinity, true), "_Plus100"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Seconds for the MoveTank Time mode: non-negative, default 1, no value buckets; slot 2 of
        /// m_MoveTank_Time, after the left and right speeds.
        /// </summary>
        public static readonly IParameterDefinition p_MoveTank_Time_Seconds = new ParameterDefinition(ParameterID.SECONDS, "Seconds", "MoveTank", new FloatNumericParameterType("Single", false, 0f, float.PositiveInfinity, 1f, 1f, "default", new FloatStringMappingGroup("Identification_Time")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Degrees for the MoveTank Degrees mode with the same 45-degree buckets as the other
        /// Degrees definitions. Example: -150 lies in [-157, -112) and gives "_Minus135"; -157
        /// stays there because the lower bound is included. Slot 2 of m_MoveTank_Degrees.
        /// </summary>
        public static readonly IParameterDefinition p_MoveTank_Degrees_Degrees = new ParameterDefinition(ParameterID.DEGREES, "Degrees", "MoveTank", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 360f, 360f, "default", new FloatStringMappingGroup("Identification_DegreesAngle", false, ParameterID.COUNT,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(0f, true, 0f, true), "_0"), new RangeStringValue(new Range(float.NegativeInfinity, true, -314f, false), "_Minus360"), new RangeStringValue(new Range(-337f, true, -292f, false), "_Minus315"), new RangeStringValue(new Range(-292f, true, -247f, false), "_Minus270"), new RangeStringValue(new Range(-247f, true, -202f, false), "_Minus225"), new RangeStringValue(new Range(-202f, true, -157f, false), "_Minus180"), new RangeStringValue(new Range(-157f, true, -112f, false), "_Minus135"), new RangeStringValue(new Range(-112f, true, -67f, false), "_Minus90"), new RangeStringValue(new Range(-67f, true, -22f, false), "_Minus45"), new RangeStringValue(new Range(-22f, true, 0f, false), "_0"), new RangeStringValue(new Range(0f, false, 22f, true), "_0"), new RangeStringValue(new Range(22f, false, 67f, true), "_Plus45"), new RangeStringValue(new Range(67f, false, 112f, true), "_Plus90"), new RangeStringValue(new Range(112f, false, 157f, true), "_Plus135"), new RangeStringValue(new Range(157f, false, 202f, true), "_Plus180"), new RangeStringValue(new Range(202f, false, 247f, true), "_Plus225"), new RangeStringValue(new Range(247f, false, 292f, true), "_Plus270"), new RangeStringValue(new Range(292f, false, 337f, true), "_Plus315"), new RangeStringValue(new Range(314f, false, float.PositiveInfinity, true), "_Plus360"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Rotations for the MoveTank Rotations mode: unbounded, default 1, no value buckets.
        /// m_MoveTank_Rotations reads it at slot 2 and is the MoveTank block's default mode.
        /// </summary>
        public static readonly IParameterDefinition p_MoveTank_Rotations_Rotations = new ParameterDefinition(ParameterID.ROTATIONS, "Rotations", "MoveTank", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 1f, 1f, "default", new FloatStringMappingGroup("Identification_NumberRotations")), ParameterVisibility.NORMAL);

        /// <summary>
        /// Image file name for the Display File mode. Its ImageFileParameterType takes the type
        /// name "String", two integers (64 and 64) and the retail image list as the values it
        /// offers. It is slot 0 of m_Display_File, cast with (string); a null there passes the cast
        /// as null rather than throwing, so the visitor would receive null.
        /// </summary>
        public static readonly IParameterDefinition p_Display_File_Filename = new ParameterDefinition(ParameterID.FILENAME, "Filename", "Display", new ImageFileParameterType("String", 64, 64, defaultImageValuesRetail), ParameterVisibility.SPECIAL);
        /// <summary>
        /// Whether to clear the screen before drawing, shared by every Display mode except Clear.
        /// Its enum values have no names (null) and the type carries two keys,
        /// "ValueDisplay_Boolean" and "Identification_ClearScreen". The lambdas unbox it with (int)
        /// at slot 1 in File, String and StringGrid and at slot 0 in Line, Circle, Rectangle and
        /// Point.
        /// </summary>
        public static readonly IParameterDefinition p_Display_ClearScreen = new ParameterDefinition(ParameterID.CLEAR_SCREEN, "Clear Screen", "Display", new MyEnumParameterType("Boolean", true, false, "ValueDisplay_Boolean", "Identification_ClearScreen", 0, 0,
            new EnumValue(null, "True", "_True"),
            new EnumValue(null, "False", "_False")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Horizontal position from -177 to 177, default 0, with the "XDisplay.Custom" widget.
        /// File, String, Circle, Rectangle and Point modes all reference this one object, so a
        /// change to its range or default reaches all five at once.
        /// </summary>
        public static readonly IParameterDefinition p_Display_X = new ParameterDefinition(ParameterID.X, "X", "Display", new FloatNumericParameterType("Single", false, -177f, 177f, 0f, 0f, "XDisplay.Custom", new FloatStringMappingGroup("Identification_x")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Vertical position from -127 to 127, default 0, with the "YDisplay.Custom" widget. It is
        /// shared by the same modes as p_Display_X and always follows it directly in their
        /// parameter arrays, so X and Y always occupy adjacent slots.
        /// </summary>
        public static readonly IParameterDefinition p_Display_Y = new ParameterDefinition(ParameterID.Y, "Y", "Display", new FloatNumericParameterType("Single", false, -127f, 127f, 0f, 0f, "YDisplay.Custom", new FloatStringMappingGroup("Identification_y")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Text for the String and StringGrid modes; MyStringParameterType gets the type name
        /// "String" and the same default text twice. It is SPECIAL, like the file name parameters,
        /// and both text modes read it at slot 0 with a (string) cast.
        /// </summary>
        public static readonly IParameterDefinition p_Display_Text = new ParameterDefinition(ParameterID.TEXT, "Text", "Display", new MyStringParameterType("String", "MINDSTORMS", "MINDSTORMS"), ParameterVisibility.SPECIAL);
        /// <summary>
        /// Drawing colour choice: "True" is named "White" with suffix "_1" and "False" "Black" with
        /// "_0"; its paired integers are 1, 1, where BrakeAtEnd, ClearScreen and Pulse use 0, 0. It
        /// is slot 4 in the text modes, before Size, and the last slot of Line, Circle, Rectangle
        /// and Point; every reader unboxes it as int.
        /// </summary>
        public static readonly IParameterDefinition p_Display_InvertColor = new ParameterDefinition(ParameterID.INVERT_COLOR, "Invert Color", "Display", new MyEnumParameterType("Boolean", true, false, "Identification_InvertColor", null, 1, 1,
            new EnumValue("White", "True", "_1"),
            new EnumValue("Black", "False", "_0")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Font size chosen from the values "0", "1" and "2", declared with type name "Single" and
        /// integers 2, 2. The text-mode lambdas still unbox it with (int) at slot 5, so the stored
        /// object must be a boxed int despite the type name; a boxed float would make the cast
        /// throw.
        /// </summary>
        public static readonly IParameterDefinition p_Display_Size = new ParameterDefinition(ParameterID.SIZE, "Size", "Display", new MyEnumParameterType("Single", false, false, "Identification_FontSize", "Identification_FontSize", 2, 2,
            new EnumValue("0", "0", "_0"),
            new EnumValue("1", "1", "_1"),
            new EnumValue("2", "2", "_2")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Grid column for the StringGrid mode, from 0 to 21, default 0, using the X widget. It
        /// takes the slot that X has in the String mode (slot 2), so both text modes hand the
        /// visitor a float in the same position.
        /// </summary>
        public static readonly IParameterDefinition p_Display_StringGrid_Column = new ParameterDefinition(ParameterID.COLUMN, "Column", "Display", new FloatNumericParameterType("Single", false, 0f, 21f, 0f, 0f, "XDisplay.Custom", new FloatStringMappingGroup("Identification_xColumn")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Grid row for the StringGrid mode, from 0 to 12, default 0, using the Y widget; slot 3 of
        /// m_Display_StringGrid, where the String mode has Y.
        /// </summary>
        public static readonly IParameterDefinition p_Display_StringGrid_Row = new ParameterDefinition(ParameterID.ROW, "Row", "Display", new FloatNumericParameterType("Single", false, 0f, 12f, 0f, 0f, "YDisplay.Custom", new FloatStringMappingGroup("Identification_yRow")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Start X of a line, from 0 to 177, default 50. Unlike p_Display_X, the line endpoints
        /// cannot be negative; slot 1 of m_Display_Line, right after ClearScreen.
        /// </summary>
        public static readonly IParameterDefinition p_Display_Line_X1 = new ParameterDefinition(ParameterID.X1, "X1", "Display", new FloatNumericParameterType("Single", false, 0f, 177f, 50f, 50f, "XDisplay.Custom", new FloatStringMappingGroup("Identification_x1")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Start Y of a line, from 0 to 127, default 20, slot 2 of m_Display_Line.
        /// </summary>
        public static readonly IParameterDefinition p_Display_Line_Y1 = new ParameterDefinition(ParameterID.Y1, "Y1", "Display", new FloatNumericParameterType("Single", false, 0f, 127f, 20f, 20f, "YDisplay.Custom", new FloatStringMappingGroup("Identification_y1")), ParameterVisibility.NORMAL);
        /// <summary>
        /// End X of a line, from 0 to 177, default 130. Together with the other defaults it gives a
        /// line from (50, 20) to (130, 100). Slot 3 of m_Display_Line.
        /// </summary>
        public static readonly IParameterDefinition p_Display_Line_X2 = new ParameterDefinition(ParameterID.X2, "X2", "Display", new FloatNumericParameterType("Single", false, 0f, 177f, 130f, 130f, "XDisplay.Custom", new FloatStringMappingGroup("Identification_x2")), ParameterVisibility.NORMAL);
        /// <summary>
        /// End Y of a line, from 0 to 127, default 100; slot 4, the last coordinate before
        /// InvertColor in m_Display_Line.
        /// </summary>
        public static readonly IParameterDefinition p_Display_Line_Y2 = new ParameterDefinition(ParameterID.Y2, "Y2", "Display", new FloatNumericParameterType("Single", false, 0f, 127f, 100f, 100f, "YDisplay.Custom", new FloatStringMappingGroup("Identification_y2")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Circle radius from 0 to 177, default 40, with the plain "default" widget; slot 3 of
        /// m_Display_Circle, after ClearScreen, X and Y.
        /// </summary>
        public static readonly IParameterDefinition p_Display_Circle_Radius = new ParameterDefinition(ParameterID.RADIUS, "Radius", "Display", new FloatNumericParameterType("Single", false, 0f, 177f, 40f, 40f, "default", new FloatStringMappingGroup("Identification_Radius")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Whether a shape is filled: unnamed boolean values with integers 1, 1, unboxed as int.
        /// Circle reads it at slot 4 and Rectangle at slot 5, in both cases just before
        /// InvertColor.
        /// </summary>
        public static readonly IParameterDefinition p_Display_Fill = new ParameterDefinition(ParameterID.FILL, "Fill", "Display", new MyEnumParameterType("Boolean", true, false, "ValueDisplay_Boolean", "Identification_Fill", 1, 1,
            new EnumValue(null, "True", "_True"),
            new EnumValue(null, "False", "_False")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Rectangle width from 0 to 355, default 80; slot 3 of m_Display_Rectangle, after
        /// ClearScreen, X and Y.
        /// </summary>
        public static readonly IParameterDefinition p_Display_Rectangle_Width = new ParameterDefinition(ParameterID.WIDTH, "Width", "Display", new FloatNumericParameterType("Single", false, 0f, 355f, 80f, 80f, "default", new FloatStringMappingGroup("Identification_Width")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Rectangle height from 0 to 255, default 80; slot 4 of m_Display_Rectangle, after Width
        /// and before Fill.
        /// </summary>
        public static readonly IParameterDefinition p_Display_Rectangle_Height = new ParameterDefinition(ParameterID.HEIGHT, "Height", "Display", new FloatNumericParameterType("Single", false, 0f, 255f, 80f, 80f, "default", new FloatStringMappingGroup("Identification_Height")), ParameterVisibility.NORMAL);

        /// <summary>
        /// Sound file name for the Sound File mode, offering defaultSoundValuesRetail with integers
        /// 31 and 31. It is slot 0 of m_Sound_File and is read with a (string) cast, so a null
        /// value reaches the visitor as null.
        /// </summary>
        public static readonly IParameterDefinition p_Sound_File_Name = new ParameterDefinition(ParameterID.NAME, "Name", "Sound", new SoundFileParameterType("String", 31, 31, defaultSoundValuesRetail), ParameterVisibility.SPECIAL);
        /// <summary>
        /// Volume from 0 to 100, default 100, vertical slider. Unlike speed, these buckets include
        /// their upper bound: 0 or less gives "_0", (0, 25] "_25", (25, 50] "_50", (50, 75] "_75",
        /// above 75 "_100". Example: 60 gives "_75", exactly 25 gives "_25", and 25.1 gives "_50".
        /// One object shared by the File, Tone, Note and Record modes.
        /// </summary>
        public static readonly IParameterDefinition p_Sound_Volume = new ParameterDefinition(ParameterID.VOLUME, "Volume", "Sound", new FloatNumericParameterType("Single", false, 0f, 100f, 100f, 100f, "SliderVertical.Custom", new FloatStringMappingGroup("Identification_Volume", false, ParameterID.COUNT,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, 0f, true), "_0"), new RangeStringValue(new Range(0f, false, 25f, true), "_25"), new RangeStringValue(new Range(25f, false, 50f, true), "_50"), new RangeStringValue(new Range(50f, false, 75f, true), "_75"), new RangeStringValue(new Range(75f, false, float.PositiveInfinity, true), "_100"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Play type declared as "UInt16" with values "0", "1" and "2". Every Sound mode that plays
        /// reads it last, with an (int) cast, so the stored object must be a boxed int; unboxing a
        /// boxed ushort as int throws InvalidCastException.
        /// </summary>
        public static readonly IParameterDefinition p_Sound_PlayType = new ParameterDefinition(ParameterID.PLAY_TYPE, "Play Type", "Sound", new MyEnumParameterType("UInt16", false, false, "Identification_PlayType", null, 0, 0,
            new EnumValue("WaitForCompletion", "0", "_WaitForCompletion"),
            new EnumValue("PlayOnce", "1", "_PlayOnce"),
            new EnumValue("Repeat", "2", "_Repeat")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Tone frequency from 250 to 10000, default 440, with the "NoteSelector.custom" widget and
        /// no value buckets; slot 0 of m_Sound_Tone.
        /// </summary>
        public static readonly IParameterDefinition p_Sound_Tone_Frequency = new ParameterDefinition(ParameterID.FREQUENCY, "Frequency", "Sound", new FloatNumericParameterType("Single", false, 250f, 10000f, 440f, 440f, "NoteSelector.custom", new FloatStringMappingGroup("Identification_Hz")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Duration for the Tone and Note modes: non-negative, default 1, no value buckets. It is
        /// slot 1 of both modes, so Tone and Note share the same position for it.
        /// </summary>
        public static readonly IParameterDefinition p_Sound_Duration = new ParameterDefinition(ParameterID.DURATION, "Duration", "Sound", new FloatNumericParameterType("Single", false, 0f, float.PositiveInfinity, 1f, 1f, "default", new FloatStringMappingGroup("Identification_Time")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Note name as a string, default "A5". Its visibility is NORMAL, unlike the text and file
        /// name parameters, and m_Sound_Note reads it at slot 0 with a (string) cast.
        /// </summary>
        public static readonly IParameterDefinition p_Sound_Note_Note = new ParameterDefinition(ParameterID.NOTE, "Note", "Sound", new MyStringParameterType("String", "A5", "A5"), ParameterVisibility.NORMAL);
        /// <summary>
        /// Recorded sound parameter typed by SoundRecordingParameterType with "String".
        /// m_Sound_Record casts slot 0 to SoundRecordValue, so the stored object must be that type;
        /// any other object makes the cast throw, while null passes through as null.
        /// </summary>
        public static readonly IParameterDefinition p_Sound_Record_RecordedSound = new ParameterDefinition(ParameterID.RECORDED_SOUND, "RecordedSound", "Sound", new SoundRecordingParameterType("String"), ParameterVisibility.SPECIAL);

        /// <summary>
        /// LED colour as "Int32": Green "0", Orange "1", Red "2", with integers 1, 1. m_LED_On
        /// reads it at slot 0 with an (int) cast.
        /// </summary>
        public static readonly IParameterDefinition p_LED_On_Color = new ParameterDefinition(ParameterID.COLOR, "Color", "LED", new MyEnumParameterType("Int32", false, false, "Identification_LEDColor", null, 1, 1,
            new EnumValue("Green", "0", "_Green"),
            new EnumValue("Orange", "1", "_Orange"),
            new EnumValue("Red", "2", "_Red")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Whether the LED pulses: unnamed boolean values with integers 0, 0, slot 1 of m_LED_On,
        /// unboxed as int.
        /// </summary>
        public static readonly IParameterDefinition p_LED_On_Pulse = new ParameterDefinition(ParameterID.PULSE, "Pulse", "LED", new MyEnumParameterType("Boolean", true, false, "ValueDisplay_Boolean", "Identification_Pulse", 0, 0,
            new EnumValue(null, "True", "_True"),
            new EnumValue(null, "False", "_False")
        ), ParameterVisibility.NORMAL);

        /// <summary>
        /// Set of brick buttons for Compare modes: type "Single[]" with the second flag true, which
        /// only the three set-valued enums in this file have. Values run from "0" None to "5" Down,
        /// with integers 2, 2. It is the first input of the Wait, Loop and Switch BrickButton
        /// Compare modes, followed by p_BrickButton_Compare_Action.
        /// </summary>
        public static readonly IParameterDefinition p_BrickButton_Compare_Buttons = new ParameterDefinition(ParameterID.BUTTONS, "Buttons", "BrickButton", new MyEnumParameterType("Single[]", false, true, "Identification_OutputBrickButtonID", null, 2, 2,
            new EnumValue("None", "0", "_0"),
            new EnumValue("Left", "1", "_1"),
            new EnumValue("Center", "2", "_2"),
            new EnumValue("Right", "3", "_3"),
            new EnumValue("Up", "4", "_4"),
            new EnumValue("Down", "5", "_5")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Button action to compare: "Released" 0, "Pushed" 1 (with suffix "_Pressed"), "Bumped" 2,
        /// as "Single" with integers 1, 1. The same value set is declared again for the touch
        /// sensor in p_TouchSensor_Compare_PressedReleasedorBumped, as a separate object with a
        /// different ParameterID.
        /// </summary>
        public static readonly IParameterDefinition p_BrickButton_Compare_Action = new ParameterDefinition(ParameterID.ACTION, "Action", "BrickButton", new MyEnumParameterType("Single", false, false, "Identification_TouchState", null, 1, 1,
            new EnumValue("Released", "0", "_Released"),
            new EnumValue("Pushed", "1", "_Pressed"),
            new EnumValue("Bumped", "2", "_Bumped")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Boolean result output of BrickButton condition modes, keyed "ValueDisplay_Boolean" and
        /// "Identification_CompareResult". It appears in the output array of every BrickButton
        /// ConditionBlockModeDefinition but not in the Switch Measure selector, whose only output
        /// is p_BrickButton_Value.
        /// </summary>
        public static readonly IParameterDefinition p_BrickButton_Result = new ParameterDefinition(ParameterID.RESULT, "Result", "BrickButton", new MyEnumParameterType("Boolean", true, false, "ValueDisplay_Boolean", "Identification_CompareResult", 0, 0,
            new EnumValue(null, "True", "_True"),
            new EnumValue(null, "False", "_False")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Button number output with the same six values as p_BrickButton_Compare_Buttons but as a
        /// single "Single" value, with a second key ending "_0" and integers 0, 0. It is an output
        /// of the Compare and ChangeBrickButton modes and the only output of
        /// m_SwitchTabbed_BrickButton_Measure.
        /// </summary>
        public static readonly IParameterDefinition p_BrickButton_Value = new ParameterDefinition(ParameterID.VALUE, "Value", "BrickButton", new MyEnumParameterType("Single", false, false, "Identification_OutputBrickButtonID", "Identification_OutputBrickButtonID_0", 0, 0,
            new EnumValue("None", "0", "_0"),
            new EnumValue("Left", "1", "_1"),
            new EnumValue("Center", "2", "_2"),
            new EnumValue("Right", "3", "_3"),
            new EnumValue("Up", "4", "_4"),
            new EnumValue("Down", "5", "_5")
        ), ParameterVisibility.NORMAL);

        /// <summary>
        /// Input port for the colour sensor, ONE_INPUT_PORT with default "1.3". dms_Color,
        /// ams_ReflectedLight and ams_AmbientLight all reference this object, tying those
        /// measurements to the same port parameter that the colour modes receive.
        /// </summary>
        public static readonly IPortParameterDefinition p_ColorSensor_Port = new PortParameterDefinition(ParameterID.PORT, "Port", "ColorSensor", new MyPortParameterType(string.Empty, PortParameterCardinality.ONE_INPUT_PORT, "1.3"), ParameterVisibility.SPECIAL);
        /// <summary>
        /// Set of colours for CompareColor modes: "Single[]" with the second flag true, eight
        /// values from "0" NoColor to "7" Brown, and integers 5, 5. The same value list appears as
        /// a single value in p_ColorSensor_Color; the two are separate objects, so a new colour has
        /// to be added to both.
        /// </summary>
        public static readonly IParameterDefinition p_ColorSensor_CompareColor_Setofcolors = new ParameterDefinition(ParameterID.SET_OF_COLORS, "Set of colors", "ColorSensor", new MyEnumParameterType("Single[]", false, true, "Identification_Color", null, 5, 5,
            new EnumValue("NoColor", "0", "_NoColor"),
            new EnumValue("Black", "1", "_Black"),
            new EnumValue("Blue", "2", "_Blue"),
            new EnumValue("Green", "3", "_Green"),
            new EnumValue("Yellow", "4", "_Yellow"),
            new EnumValue("Red", "5", "_Red"),
            new EnumValue("White", "6", "_White"),
            new EnumValue("Brown", "7", "_Brown")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Boolean compare result output for colour sensor condition modes, keyed
        /// "Identification_CompareResult"; it is in the outputs of both the compare and the change
        /// modes.
        /// </summary>
        public static readonly IParameterDefinition p_ColorSensor_Result = new ParameterDefinition(ParameterID.RESULT, "Result", "ColorSensor", new MyEnumParameterType("Boolean", true, false, "ValueDisplay_Boolean", "Identification_CompareResult", 0, 0,
            new EnumValue(null, "True", "_True"),
            new EnumValue(null, "False", "_False")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Measured colour output: a single "Single" value with the eight colour values and
        /// integers 0, 0. It is an output of CompareColor and ChangeColor and the only output of
        /// the Switch MeasureColor selector.
        /// </summary>
        public static readonly IParameterDefinition p_ColorSensor_Color = new ParameterDefinition(ParameterID.COLOR, "Color", "ColorSensor", new MyEnumParameterType("Single", false, false, "Identification_Color", "Identification_MeasuredColor", 0, 0,
            new EnumValue("NoColor", "0", "_NoColor"),
            new EnumValue("Black", "1", "_Black"),
            new EnumValue("Blue", "2", "_Blue"),
            new EnumValue("Green", "3", "_Green"),
            new EnumValue("Yellow", "4", "_Yellow"),
            new EnumValue("Red", "5", "_Red"),
            new EnumValue("White", "6", "_White"),
            new EnumValue("Brown", "7", "_Brown")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Comparison operator as "Int32": Equal 0, NotEqual 1, Greater 2, GreaterEqual 3, Less 4,
        /// LessEqual 5, with integers 4, 4. Threshold mapping groups select on these numbers: [0,
        /// 0] Equal, [1, 1] NotEqual, [2, 3] both greater forms, [4, 5] both less forms.
        /// Renumbering a value here would move it into another threshold string family.
        /// </summary>
        public static readonly IParameterDefinition p_ColorSensor_Comparison = new ParameterDefinition(ParameterID.COMPARISON, "Comparison", "ColorSensor", new MyEnumParameterType("Int32", false, false, "Identification_ComparisonType", null, 4, 4,
            new EnumValue("Equal", "0", "_Equal"),
            new EnumValue("NotEqual", "1", "_NotEqual"),
            new EnumValue("Greater", "2", "_GreaterThan"),
            new EnumValue("GreaterEqual", "3", "_GreaterEqual"),
            new EnumValue("Less", "4", "_LessThan"),
            new EnumValue("LessEqual", "5", "_LessEqual")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Light threshold from 0 to 100, default 50, with its group's flag true and key
        /// ParameterID.COMPARISON. The comparison picks one of four mappings, then the threshold is
        /// bucketed at 5.5, 36.5, 62.5 and 95.5 with lower bounds included. Example: GreaterEqual
        /// (3) falls in [2, 3], and 70 falls in [62.5, 95.5), giving "_Greater_+1"; the default 50
        /// with Equal gives "_Equal_0". Shared by the reflected and ambient compare modes.
        /// </summary>
        public static readonly IParameterDefinition p_ColorSensor_Threshold = new ParameterDefinition(ParameterID.THRESHOLD, "Threshold", "ColorSensor", new FloatNumericParameterType("Single", false, 0f, 100f, 50f, 50f, "default", new FloatStringMappingGroup("Identification_Threshold", true, ParameterID.COMPARISON,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, 5.5f, false), "_Equal_-2"), new RangeStringValue(new Range(5.5f, true, 36.5f, false), "_Equal_-1"), new RangeStringValue(new Range(36.5f, true, 62.5f, false), "_Equal_0"), new RangeStringValue(new Range(62.5f, true, 95.5f, false), "_Equal_+1"), new RangeStringValue(new Range(95.5f, true, float.PositiveInfinity, true), "_Equal_+2")),
            new FloatStringMapping(new Range(1f, true, 1f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, 5.5f, false), "_NotEqual_-2"), new RangeStringValue(new Range(5.5f, true, 36.5f, false), "_NotEqual_-1"), new RangeStringValue(new Range(36.5f, true, 62.5f, false), "_NotEqual_0"), new RangeStringValue(new Range(62.5f, true, 95.5f, false), "_NotEqual_+1"), new RangeStringValue(new Range(95.5f, true, float.PositiveInfinity, true), "_NotEqual_+2")),
            new FloatStringMapping(new Range(2f, true, 3f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, 5.5f, false), "_Greater_-2"), new RangeStringValue(new Range(5.5f, true, 36.5f, false), "_Greater_-1"), new RangeStringValue(new Range(36.5f, true, 62.5f, false), "_Greater_0"), new RangeStringValue(new Range(62.5f, true, 95.5f, false), "_Greater_+1"), new RangeStringValue(new Range(95.5f, true, float.PositiveInfinity, true), "_Greater_+2")),
            new FloatStringMapping(new Range(4f, true, 5f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, 5.5f, false), "_Less_-2"), new RangeStringValue(new Range(5.5f, true, 36.5f, false), "_Less_-1"), new RangeStringValue(new Range(36.5f, true, 62.5f, false), "_Less_0"), new RangeStringValue(new Range(62.5f, true, 95.5f, false), "_Less_+1"), new RangeStringValue(new Range(95.5f, true, float.PositiveInfinity, true), "_Less_+2"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Measured light output, unbounded, default 0, keyed "Identification_MeasuredLight";
        /// output of the reflected and ambient compare and change modes alike.
        /// </summary>
        public static readonly IParameterDefinition p_ColorSensor_Value = new ParameterDefinition(ParameterID.VALUE, "Value", "ColorSensor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 0f, 0f, "default", new FloatStringMappingGroup("Identification_MeasuredLight")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Change direction "Up" 0, "Down" 1, "Both" 2, declared as "UInt32" with integers 2, 2.
        /// With p_ColorSensor_Amount it forms the inputs of the two light Change modes, which use
        /// RelativeCondition.
        /// </summary>
        public static readonly IParameterDefinition p_ColorSensor_Direction = new ParameterDefinition(ParameterID.DIRECTION, "Direction", "ColorSensor", new MyEnumParameterType("UInt32", false, false, "Identification_WaitForChange", null, 2, 2,
            new EnumValue("Up", "0", "_Up"),
            new EnumValue("Down", "1", "_Down"),
            new EnumValue("Both", "2", "_Both")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Amount of change, unbounded, default 10, keyed "Identification_Numeric"; second input of
        /// the reflected and ambient Change modes, after Direction.
        /// </summary>
        public static readonly IParameterDefinition p_ColorSensor_Amount = new ParameterDefinition(ParameterID.AMOUNT, "Amount", "ColorSensor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 10f, 10f, "default", new FloatStringMappingGroup("Identification_Numeric")), ParameterVisibility.NORMAL);

        /// <summary>
        /// Input port for the gyro, ONE_INPUT_PORT with default "1.2"; ams_GyroAngle and
        /// ams_GyroRate reference it.
        /// </summary>
        public static readonly IPortParameterDefinition p_Gyro_Port = new PortParameterDefinition(ParameterID.PORT, "Port", "Gyro", new MyPortParameterType(string.Empty, PortParameterCardinality.ONE_INPUT_PORT, "1.2"), ParameterVisibility.SPECIAL);
        /// <summary>
        /// Comparison operator for gyro modes with the same six values and 4, 4 integers as the
        /// colour sensor's. It is a separate object, so keeping the two alike means editing both.
        /// </summary>
        public static readonly IParameterDefinition p_Gyro_Comparison = new ParameterDefinition(ParameterID.COMPARISON, "Comparison", "Gyro", new MyEnumParameterType("Int32", false, false, "Identification_ComparisonType", null, 4, 4,
            new EnumValue("Equal", "0", "_Equal"),
            new EnumValue("NotEqual", "1", "_NotEqual"),
            new EnumValue("Greater", "2", "_GreaterThan"),
            new EnumValue("GreaterEqual", "3", "_GreaterEqual"),
            new EnumValue("Less", "4", "_LessThan"),
            new EnumValue("LessEqual", "5", "_LessEqual")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Gyro threshold, unbounded, default 90, keyed on COMPARISON like the other thresholds,
        /// but bucketed at -360, -135, 135 and 360 with lower bounds included. Example: Less (4)
        /// selects the [4, 5] mapping and 90 lies in [-135, 135), giving "_Less_0"; -200 gives
        /// "_Less_-1" and 360 gives "_Less_+2". Shared by CompareAngle and CompareRate.
        /// </summary>
        public static readonly IParameterDefinition p_Gyro_Threshold = new ParameterDefinition(ParameterID.THRESHOLD, "Threshold", "Gyro", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 90f, 90f, "default", new FloatStringMappingGroup("Identification_Threshold", true, ParameterID.COMPARISON,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -360f, false), "_Equal_-2"), new RangeStringValue(new Range(-360f, true, -135f, false), "_Equal_-1"), new RangeStringValue(new Range(-135f, true, 135f, false), "_Equal_0"), new RangeStringValue(new Range(135f, true, 360f, false), "_Equal_+1"), new RangeStringValue(new Range(360f, true, float.PositiveInfinity, true), "_Equal_+2")),
            new FloatStringMapping(new Range(1f, true, 1f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -360f, false), "_NotEqual_-2"), new RangeStringValue(new Range(-360f, true, -135f, false), "_NotEqual_-1"), new RangeStringValue(new Range(-135f, true, 135f, false), "_NotEqual_0"), new RangeStringValue(new Range(135f, true, 360f, false), "_NotEqual_+1"), new RangeStringValue(new Range(360f, true, float.PositiveInfinity, true), "_NotEqual_+2")),
            new FloatStringMapping(new Range(2f, true, 3f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -360f, false), "_Greater_-2"), new RangeStringValue(new Range(-360f, true, -135f, false), "_Greater_-1"), new RangeStringValue(new Range(-135f, true, 135f, false), "_Greater_0"), new RangeStringValue(new Range(135f, true, 360f, false), "_Greater_+1"), new RangeStringValue(new Range(360f, true, float.PositiveInfinity, true), "_Greater_+2")),
            new FloatStringMapping(new Range(4f, true, 5f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -360f, false), "_Less_-2"), new RangeStringValue(new Range(-360f, true, -135f, false), "_Less_-1"), new RangeStringValue(new Range(-135f, true, 135f, false), "_Less_0"), new RangeStringValue(new Range(135f, true, 360f, false), "_Less_+1"), new RangeStringValue(new Range(360f, true, float.PositiveInfinity, true), "_Less_+2"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Boolean compare result for gyro condition modes; it is an output of both the compare and
        /// the change modes, listed first in each.
        /// </summary>
        public static readonly IParameterDefinition p_Gyro_Result = new ParameterDefinition(ParameterID.RESULT, "Result", "Gyro", new MyEnumParameterType("Boolean", true, false, "ValueDisplay_Boolean", "Identification_CompareResult", 0, 0,
            new EnumValue(null, "True", "_True"),
            new EnumValue(null, "False", "_False")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Measured angle output, unbounded, default 0; output of CompareAngle and ChangeAngle.
        /// </summary>
        public static readonly IParameterDefinition p_Gyro_Angle = new ParameterDefinition(ParameterID.ANGLE, "Angle", "Gyro", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 0f, 0f, "default", new FloatStringMappingGroup("Identification_angle")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Measured rate output, unbounded, default 0; output of CompareRate and ChangeRate.
        /// </summary>
        public static readonly IParameterDefinition p_Gyro_Rate = new ParameterDefinition(ParameterID.RATE, "Rate", "Gyro", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 0f, 0f, "default", new FloatStringMappingGroup("Identification_Rate")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Change direction "Up" 0, "Down" 1, "Both" 2, declared as "Int32" with integers 2, 2;
        /// first input of the two gyro Change modes.
        /// </summary>
        public static readonly IParameterDefinition p_Gyro_Direction = new ParameterDefinition(ParameterID.DIRECTION, "Direction", "Gyro", new MyEnumParameterType("Int32", false, false, "Identification_WaitForChange", null, 2, 2,
            new EnumValue("Up", "0", "_Up"),
            new EnumValue("Down", "1", "_Down"),
            new EnumValue("Both", "2", "_Both")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Change amount for the gyro Change modes, unbounded, default 10; second input after
        /// Direction.
        /// </summary>
        public static readonly IParameterDefinition p_Gyro_Change = new ParameterDefinition(ParameterID.CHANGE, "Change", "Gyro", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 10f, 10f, "default", new FloatStringMappingGroup("Identification_Numeric")), ParameterVisibility.NORMAL);

        /// <summary>
        /// Input port for the infrared sensor, default "1.4", the same default string as the
        /// ultrasonic port. ams_IRProximity, ams_IRBeaconHeading, ams_IRBeaconProximity and
        /// dms_IRRemote reference it.
        /// </summary>
        public static readonly IPortParameterDefinition p_InfraredSensor_Port = new PortParameterDefinition(ParameterID.PORT, "Port", "InfraredSensor", new MyPortParameterType(string.Empty, PortParameterCardinality.ONE_INPUT_PORT, "1.4"), ParameterVisibility.SPECIAL);
        /// <summary>
        /// Comparison operator for infrared modes, with the same six values and 4, 4 integers as
        /// the other sensors' comparison parameters.
        /// </summary>
        public static readonly IParameterDefinition p_InfraredSensor_Comparison = new ParameterDefinition(ParameterID.COMPARISON, "Comparison", "InfraredSensor", new MyEnumParameterType("Int32", false, false, "Identification_ComparisonType", null, 4, 4,
            new EnumValue("Equal", "0", "_Equal"),
            new EnumValue("NotEqual", "1", "_NotEqual"),
            new EnumValue("Greater", "2", "_GreaterThan"),
            new EnumValue("GreaterEqual", "3", "_GreaterEqual"),
            new EnumValue("Less", "4", "_LessThan"),
            new EnumValue("LessEqual", "5", "_LessEqual")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Proximity threshold from 0 to 100, default 50, with the same COMPARISON selectors and
        /// 5.5, 36.5, 62.5, 95.5 buckets as the colour threshold. It serves both CompareProximity
        /// and CompareBeaconSeekerProximity. Example: NotEqual (1) with 4 gives "_NotEqual_-2",
        /// since 4 is below 5.5.
        /// </summary>
        public static readonly IParameterDefinition p_InfraredSensor_Threshold = new ParameterDefinition(ParameterID.THRESHOLD, "Threshold", "InfraredSensor", new FloatNumericParameterType("Single", false, 0f, 100f, 50f, 50f, "default", new FloatStringMappingGroup("Identification_Threshold", true, ParameterID.COMPARISON,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, 5.5f, false), "_Equal_-2"), new RangeStringValue(new Range(5.5f, true, 36.5f, false), "_Equal_-1"), new RangeStringValue(new Range(36.5f, true, 62.5f, false), "_Equal_0"), new RangeStringValue(new Range(62.5f, true, 95.5f, false), "_Equal_+1"), new RangeStringValue(new Range(95.5f, true, float.PositiveInfinity, true), "_Equal_+2")),
            new FloatStringMapping(new Range(1f, true, 1f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, 5.5f, false), "_NotEqual_-2"), new RangeStringValue(new Range(5.5f, true, 36.5f, false), "_NotEqual_-1"), new RangeStringValue(new Range(36.5f, true, 62.5f, false), "_NotEqual_0"), new RangeStringValue(new Range(62.5f, true, 95.5f, false), "_NotEqual_+1"), new RangeStringValue(new Range(95.5f, true, float.PositiveInfinity, true), "_NotEqual_+2")),
            new FloatStringMapping(new Range(2f, true, 3f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, 5.5f, false), "_Greater_-2"), new RangeStringValue(new Range(5.5f, true, 36.5f, false), "_Greater_-1"), new RangeStringValue(new Range(36.5f, true, 62.5f, false), "_Greater_0"), new RangeStringValue(new Range(62.5f, true, 95.5f, false), "_Greater_+1"), new RangeStringValue(new Range(95.5f, true, float.PositiveInfinity, true), "_Greater_+2")),
            new FloatStringMapping(new Range(4f, true, 5f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, 5.5f, false), "_Less_-2"), new RangeStringValue(new Range(5.5f, true, 36.5f, false), "_Less_-1"), new RangeStringValue(new Range(36.5f, true, 62.5f, false), "_Less_0"), new RangeStringValue(new Range(62.5f, true, 95.5f, false), "_Less_+1"), new RangeStringValue(new Range(95.5f, true, float.PositiveInfinity, true), "_Less_+2"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Boolean compare result for infrared condition modes; an output of every infrared
        /// ConditionBlockModeDefinition.
        /// </summary>
        public static readonly IParameterDefinition p_InfraredSensor_Result = new ParameterDefinition(ParameterID.RESULT, "Result", "InfraredSensor", new MyEnumParameterType("Boolean", true, false, "ValueDisplay_Boolean", "Identification_CompareResult", 0, 0,
            new EnumValue(null, "True", "_True"),
            new EnumValue(null, "False", "_False")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Measured proximity output, unbounded, default 0, keyed "Identification_OutputDistance";
        /// used by the plain and the beacon proximity modes.
        /// </summary>
        public static readonly IParameterDefinition p_InfraredSensor_Proximity = new ParameterDefinition(ParameterID.PROXIMITY, "Proximity", "InfraredSensor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 0f, 0f, "default", new FloatStringMappingGroup("Identification_OutputDistance")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Channel "1" to "4" as "Single", with integers 1, 1. Only the beacon and remote modes
        /// take it, and in each it is the first input; the plain proximity modes do not.
        /// </summary>
        public static readonly IParameterDefinition p_InfraredSensor_Channel = new ParameterDefinition(ParameterID.CHANNEL, "Channel", "InfraredSensor", new MyEnumParameterType("Single", false, false, "Identification_SetOfChannels", null, 1, 1,
            new EnumValue("Channel1", "1", "_1"),
            new EnumValue("Channel2", "2", "_2"),
            new EnumValue("Channel3", "3", "_3"),
            new EnumValue("Channel4", "4", "_4")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Beacon heading threshold from -25 to 25, default 0, keyed on COMPARISON with buckets at
        /// -17.5, -6, 6 and 17.5, lower bounds included. Example: Equal with -10 lies in [-17.5,
        /// -6) and gives "_Equal_-1"; the default 0 gives "_Equal_0".
        /// </summary>
        public static readonly IParameterDefinition p_InfraredSensor_CompareBeaconSeekerHeading_HeadingThreshold = new ParameterDefinition(ParameterID.HEADING_THRESHOLD, "HeadingThreshold", "InfraredSensor", new FloatNumericParameterType("Single", false, -25f, 25f, 0f, 0f, "default", new FloatStringMappingGroup("Identification_Threshold", true, ParameterID.COMPARISON,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -17.5f, false), "_Equal_-2"), new RangeStringValue(new Range(-17.5f, true, -6f, false), "_Equal_-1"), new RangeStringValue(new Range(-6f, true, 6f, false), "_Equal_0"), new RangeStringValue(new Range(6f, true, 17.5f, false), "_Equal_+1"), new RangeStringValue(new Range(17.5f, true, float.PositiveInfinity, true), "_Equal_+2")),
            new FloatStringMapping(new Range(1f, true, 1f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -17.5f, false), "_NotEqual_-2"), new RangeStringValue(new Range(-17.5f, true, -6f, false), "_NotEqual_-1"), new RangeStringValue(new Range(-6f, true, 6f, false), "_NotEqual_0"), new RangeStringValue(new Range(6f, true, 17.5f, false), "_NotEqual_+1"), new RangeStringValue(new Range(17.5f, true, float.PositiveInfinity, true), "_NotEqual_+2")),
            new FloatStringMapping(new Range(2f, true, 3f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -17.5f, false), "_Greater_-2"), new RangeStringValue(new Range(-17.5f, true, -6f, false), "_Greater_-1"), new RangeStringValue(new Range(-6f, true, 6f, false), "_Greater_0"), new RangeStringValue(new Range(6f, true, 17.5f, false), "_Greater_+1"), new RangeStringValue(new Range(17.5f, true, float.PositiveInfinity, true), "_Greater_+2")),
            new FloatStringMapping(new Range(4f, true, 5f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -17.5f, false), "_Less_-2"), new RangeStringValue(new Range(-17.5f, true, -6f, false), "_Less_-1"), new RangeStringValue(new Range(-6f, true, 6f, false), "_Less_0"), new RangeStringValue(new Range(6f, true, 17.5f, false), "_Less_+1"), new RangeStringValue(new Range(17.5f, true, float.PositiveInfinity, true), "_Less_+2"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Measured heading output, unbounded, default 0; used by the heading compare and change
        /// modes.
        /// </summary>
        public static readonly IParameterDefinition p_InfraredSensor_Heading = new ParameterDefinition(ParameterID.HEADING, "Heading", "InfraredSensor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 0f, 0f, "default", new FloatStringMappingGroup("Identification_OutputHeading")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Set of remote button IDs, "0" Zero to "11" Eleven, as "Single[]" with the second flag
        /// true and integers 1, 1; second input of the CompareRemote modes, after Channel.
        /// </summary>
        public static readonly IParameterDefinition p_InfraredSensor_CompareRemote_SetofremotebuttonIDs = new ParameterDefinition(ParameterID.SET_OF_REMOTE_BUTTON_IDS, "Set of remote button IDs", "InfraredSensor", new MyEnumParameterType("Single[]", false, true, "Identification_OutputButtonID", "Identification_OutputButtonID_0", 1, 1,
            new EnumValue("Zero", "0", "_0"),
            new EnumValue("One", "1", "_1"),
            new EnumValue("Two", "2", "_2"),
            new EnumValue("Three", "3", "_3"),
            new EnumValue("Four", "4", "_4"),
            new EnumValue("Five", "5", "_5"),
            new EnumValue("Six", "6", "_6"),
            new EnumValue("Seven", "7", "_7"),
            new EnumValue("Eight", "8", "_8"),
            new EnumValue("Nine", "9", "_9"),
            new EnumValue("Ten", "10", "_10"),
            new EnumValue("Eleven", "11", "_11")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Single remote button ID output, "0" to "11", integers 0, 0. It is an output of
        /// CompareRemote and ChangeRemote and the only output of the Switch MeasureBeaconRemote
        /// selector.
        /// </summary>
        public static readonly IParameterDefinition p_InfraredSensor_Button = new ParameterDefinition(ParameterID.BUTTON, "Button", "InfraredSensor", new MyEnumParameterType("Single", false, false, "Identification_OutputButtonID", "Identification_OutputButtonID_0", 0, 0,
            new EnumValue("Zero", "0", "_0"),
            new EnumValue("One", "1", "_1"),
            new EnumValue("Two", "2", "_2"),
            new EnumValue("Three", "3", "_3"),
            new EnumValue("Four", "4", "_4"),
            new EnumValue("Five", "5", "_5"),
            new EnumValue("Six", "6", "_6"),
            new EnumValue("Seven", "7", "_7"),
            new EnumValue("Eight", "8", "_8"),
            new EnumValue("Nine", "9", "_9"),
            new EnumValue("Ten", "10", "_10"),
            new EnumValue("Eleven", "11", "_11")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Change direction "Up" 0, "Down" 1, "Both" 2 as "UInt32"; it follows Channel in the
        /// beacon Change modes and comes first in ChangeProximity.
        /// </summary>
        public static readonly IParameterDefinition p_InfraredSensor_Direction = new ParameterDefinition(ParameterID.DIRECTION, "Direction", "InfraredSensor", new MyEnumParameterType("UInt32", false, false, "Identification_WaitForChange", null, 2, 2,
            new EnumValue("Up", "0", "_Up"),
            new EnumValue("Down", "1", "_Down"),
            new EnumValue("Both", "2", "_Both")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Change amount, unbounded, default 10; used by ChangeProximity and ChangeBeaconProximity.
        /// </summary>
        public static readonly IParameterDefinition p_InfraredSensor_Amount = new ParameterDefinition(ParameterID.AMOUNT, "Amount", "InfraredSensor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 10f, 10f, "default", new FloatStringMappingGroup("Identification_Numeric")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Heading change amount, unbounded, default 2; used only by ChangeHeading, where the
        /// smaller default stands in place of Amount's 10.
        /// </summary>
        public static readonly IParameterDefinition p_InfraredSensor_HeadingAmount = new ParameterDefinition(ParameterID.HEADING_AMOUNT, "HeadingAmount", "InfraredSensor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 2f, 2f, "default", new FloatStringMappingGroup("Identification_Numeric")), ParameterVisibility.NORMAL);

        /// <summary>
        /// Motor port read by the rotation modes: ONE_OUTPUT_PORT with default string "A".
        /// ams_MotorDegrees, ams_MotorRotations and ams_MotorSpeed reference it.
        /// </summary>
        public static readonly IPortParameterDefinition p_RotationSensor_MotorPort = new PortParameterDefinition(ParameterID.MOTOR_PORT, "MotorPort", "RotationSensor", new MyPortParameterType(string.Empty, PortParameterCardinality.ONE_OUTPUT_PORT, "A"), ParameterVisibility.SPECIAL);
        /// <summary>
        /// Comparison operator for rotation modes with the same six values; its integers are 2, 2,
        /// where the colour, gyro, infrared and ultrasonic comparison parameters use 4, 4.
        /// </summary>
        public static readonly IParameterDefinition p_RotationSensor_Comparison = new ParameterDefinition(ParameterID.COMPARISON, "Comparison", "RotationSensor", new MyEnumParameterType("Int32", false, false, "Identification_ComparisonType", null, 2, 2,
            new EnumValue("Equal", "0", "_Equal"),
            new EnumValue("NotEqual", "1", "_NotEqual"),
            new EnumValue("Greater", "2", "_GreaterThan"),
            new EnumValue("GreaterEqual", "3", "_GreaterEqual"),
            new EnumValue("Less", "4", "_LessThan"),
            new EnumValue("LessEqual", "5", "_LessEqual")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Degrees threshold, unbounded, default 90, keyed on COMPARISON. Buckets mirror each other
        /// about zero: (-infinity, -70] gives -2, (-70, -24] -1, (-24, 24) 0 with both ends left
        /// out, [24, 70) +1, [70, infinity] +2. Example: 24 gives "_Equal_+1", -24 gives
        /// "_Equal_-1", and the default 90 gives "_Equal_+2".
        /// </summary>
        public static readonly IParameterDefinition p_RotationSensor_ThresholdDegreesCompareDegrees = new ParameterDefinition(ParameterID.THRESHOLD_DEGREES_COMPARE_DEGREES, "ThresholdDegrees", "RotationSensor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 90f, 90f, "default", new FloatStringMappingGroup("Identification_Threshold", true, ParameterID.COMPARISON,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -70f, true), "_Equal_-2"), new RangeStringValue(new Range(-70f, false, -24f, true), "_Equal_-1"), new RangeStringValue(new Range(-24f, false, 24f, false), "_Equal_0"), new RangeStringValue(new Range(24f, true, 70f, false), "_Equal_+1"), new RangeStringValue(new Range(70f, true, float.PositiveInfinity, true), "_Equal_+2")),
            new FloatStringMapping(new Range(1f, true, 1f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -70f, true), "_NotEqual_-2"), new RangeStringValue(new Range(-70f, false, -24f, true), "_NotEqual_-1"), new RangeStringValue(new Range(-24f, false, 24f, false), "_NotEqual_0"), new RangeStringValue(new Range(24f, true, 70f, false), "_NotEqual_+1"), new RangeStringValue(new Range(70f, true, float.PositiveInfinity, true), "_NotEqual_+2")),
            new FloatStringMapping(new Range(2f, true, 3f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -70f, true), "_Greater_-2"), new RangeStringValue(new Range(-70f, false, -24f, true), "_Greater_-1"), new RangeStringValue(new Range(-24f, false, 24f, false), "_Greater_0"), new RangeStringValue(new Range(24f, true, 70f, false), "_Greater_+1"), new RangeStringValue(new Range(70f, true, float.PositiveInfinity, true), "_Greater_+2")),
            new FloatStringMapping(new Range(4f, true, 5f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -70f, true), "_Less_-2"), new RangeStringValue(new Range(-70f, false, -24f, true), "_Less_-1"), new RangeStringValue(new Range(-24f, false, 24f, false), "_Less_0"), new RangeStringValue(new Range(24f, true, 70f, false), "_Less_+1"), new RangeStringValue(new Range(70f, true, float.PositiveInfinity, true), "_Less_+2"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Boolean compare result for rotation condition modes; an output of the compare and change
        /// modes.
        /// </summary>
        public static readonly IParameterDefinition p_RotationSensor_Result = new ParameterDefinition(ParameterID.RESULT, "Result", "RotationSensor", new MyEnumParameterType("Boolean", true, false, "ValueDisplay_Boolean", "Identification_CompareResult", 0, 0,
            new EnumValue(null, "True", "_True"),
            new EnumValue(null, "False", "_False")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Measured degrees output, unbounded, default 0; output of CompareDegrees and
        /// ChangeDegrees.
        /// </summary>
        public static readonly IParameterDefinition p_RotationSensor_Degrees = new ParameterDefinition(ParameterID.DEGREES, "Degrees", "RotationSensor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 0f, 0f, "default", new FloatStringMappingGroup("Identification_OutpuNumberDegrees")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Rotations threshold, unbounded, default 1, keyed on COMPARISON with the same inclusion
        /// pattern as the degrees threshold at -6, -2, 2 and 6. Example: the default 1 lies in (-2,
        /// 2) and gives "_Equal_0" under Equal; 2 gives "_Equal_+1" and -2 gives "_Equal_-1".
        /// </summary>
        public static readonly IParameterDefinition p_RotationSensor_ThresholdRotationsCompareRotation = new ParameterDefinition(ParameterID.THRESHOLD_ROTATIONS_COMPARE_ROTATION, "ThresholdRotations", "RotationSensor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 1f, 1f, "default", new FloatStringMappingGroup("Identification_Threshold", true, ParameterID.COMPARISON,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -6f, true), "_Equal_-2"), new RangeStringValue(new Range(-6f, false, -2f, true), "_Equal_-1"), new RangeStringValue(new Range(-2f, false, 2f, false), "_Equal_0"), new RangeStringValue(new Range(2f, true, 6f, false), "_Equal_+1"), new RangeStringValue(new Range(6f, true, float.PositiveInfinity, true), "_Equal_+2")),
            new FloatStringMapping(new Range(1f, true, 1f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -6f, true), "_NotEqual_-2"), new RangeStringValue(new Range(-6f, false, -2f, true), "_NotEqual_-1"), new RangeStringValue(new Range(-2f, false, 2f, false), "_NotEqual_0"), new RangeStringValue(new Range(2f, true, 6f, false), "_NotEqual_+1"), new RangeStringValue(new Range(6f, true, float.PositiveInfinity, true), "_NotEqual_+2")),
            new FloatStringMapping(new Range(2f, true, 3f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -6f, true), "_Greater_-2"), new RangeStringValue(new Range(-6f, false, -2f, true), "_Greater_-1"), new RangeStringValue(new Range(-2f, false, 2f, false), "_Greater_0"), new RangeStringValue(new Range(2f, true, 6f, false), "_Greater_+1"), new RangeStringValue(new Range(6f, true, float.PositiveInfinity, true), "_Greater_+2")),
            new FloatStringMapping(new Range(4f, true, 5f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -6f, true), "_Less_-2"), new RangeStringValue(new Range(-6f, false, -2f, true), "_Less_-1"), new RangeStringValue(new Range(-2f, false, 2f, false), "_Less_0"), new RangeStringValue(new Range(2f, true, 6f, false), "_Less_+1"), new RangeStringValue(new Range(6f, true, float.PositiveInfinity, true), "_Less_+2"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Measured rotations output, unbounded, default 0; output of CompareRotation and
        /// ChangeRotation.
        /// </summary>
        public static readonly IParameterDefinition p_RotationSensor_Rotations = new ParameterDefinition(ParameterID.ROTATIONS, "Rotations", "RotationSensor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 0f, 0f, "default", new FloatStringMappingGroup("Identification_MotorRotation")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Speed threshold, unbounded, default 50, keyed on COMPARISON, with bounds -70, -24, 23
        /// and 69 and lower bounds included. Example: 50 lies in [23, 69) and gives "_Equal_+1"; 69
        /// gives "_Equal_+2"; 0 gives "_Equal_0".
        /// </summary>
        public static readonly IParameterDefinition p_RotationSensor_ThresholdSpeedCompareCurrentSpeed = new ParameterDefinition(ParameterID.THRESHOLD_SPEED_COMPARE_CURRENT_SPEED, "ThresholdSpeed", "RotationSensor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 50f, 50f, "default", new FloatStringMappingGroup("Identification_Threshold", true, ParameterID.COMPARISON,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -70f, false), "_Equal_-2"), new RangeStringValue(new Range(-70f, true, -24f, false), "_Equal_-1"), new RangeStringValue(new Range(-24f, true, 23f, false), "_Equal_0"), new RangeStringValue(new Range(23f, true, 69f, false), "_Equal_+1"), new RangeStringValue(new Range(69f, true, float.PositiveInfinity, true), "_Equal_+2")),
            new FloatStringMapping(new Range(1f, true, 1f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -70f, false), "_NotEqual_-2"), new RangeStringValue(new Range(-70f, true, -24f, false), "_NotEqual_-1"), new RangeStringValue(new Range(-24f, true, 23f, false), "_NotEqual_0"), new RangeStringValue(new Range(23f, true, 69f, false), "_NotEqual_+1"), new RangeStringValue(new Range(69f, true, float.PositiveInfinity, true), "_NotEqual_+2")),
            new FloatStringMapping(new Range(2f, true, 3f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -70f, false), "_Greater_-2"), new RangeStringValue(new Range(-70f, true, -24f, false), "_Greater_-1"), new RangeStringValue(new Range(-24f, true, 23f, false), "_Greater_0"), new RangeStringValue(new Range(23f, true, 69f, false), "_Greater_+1"), new RangeStringValue(new Range(69f, true, float.PositiveInfinity, true), "_Greater_+2")),
            new FloatStringMapping(new Range(4f, true, 5f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, -70f, false), "_Less_-2"), new RangeStringValue(new Range(-70f, true, -24f, false), "_Less_-1"), new RangeStringValue(new Range(-24f, true, 23f, false), "_Less_0"), new RangeStringValue(new Range(23f, true, 69f, false), "_Less_+1"), new RangeStringValue(new Range(69f, true, float.PositiveInfinity, true), "_Less_+2"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Measured speed output, unbounded, default 0, keyed "Identification_CurrentPower"; output
        /// of CompareCurrentSpeed and ChangeSpeed.
        /// </summary>
        public static readonly IParameterDefinition p_RotationSensor_Speed = new ParameterDefinition(ParameterID.SPEED, "Speed", "RotationSensor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 0f, 0f, "default", new FloatStringMappingGroup("Identification_CurrentPower")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Change direction for rotation Change modes, "Int32", "Up" 0, "Down" 1, "Both" 2, first
        /// input of each.
        /// </summary>
        public static readonly IParameterDefinition p_RotationSensor_Direction = new ParameterDefinition(ParameterID.DIRECTION, "Direction", "RotationSensor", new MyEnumParameterType("Int32", false, false, "Identification_WaitForChange", null, 2, 2,
            new EnumValue("Up", "0", "_Up"),
            new EnumValue("Down", "1", "_Down"),
            new EnumValue("Both", "2", "_Both")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Change amount, unbounded, default 10; used by ChangeDegrees and ChangeSpeed.
        /// </summary>
        public static readonly IParameterDefinition p_RotationSensor_Amount = new ParameterDefinition(ParameterID.AMOUNT, "Amount", "RotationSensor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 10f, 10f, "default", new FloatStringMappingGroup("Identification_Numeric")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Rotations change amount, unbounded, default 1; used only by ChangeRotation.
        /// </summary>
        public static readonly IParameterDefinition p_RotationSensor_AmountRotations = new ParameterDefinition(ParameterID.AMOUNT_ROTATIONS, "AmountRotations", "RotationSensor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 1f, 1f, "default", new FloatStringMappingGroup("Identification_Numeric")), ParameterVisibility.NORMAL);

        /// <summary>
        /// Input port for the touch sensor, default "1.1"; dms_Touch references it.
        /// </summary>
        public static readonly IPortParameterDefinition p_TouchSensor_Port = new PortParameterDefinition(ParameterID.PORT, "Port", "TouchSensor", new MyPortParameterType(string.Empty, PortParameterCardinality.ONE_INPUT_PORT, "1.1"), ParameterVisibility.SPECIAL);
        /// <summary>
        /// Touch state to compare: the same three values and integers as
        /// p_BrickButton_Compare_Action, but a separate object with ParameterID
        /// PRESSED_RELEASED_OR_BUMPED. It is the only input of the touch Compare modes.
        /// </summary>
        public static readonly IParameterDefinition p_TouchSensor_Compare_PressedReleasedorBumped = new ParameterDefinition(ParameterID.PRESSED_RELEASED_OR_BUMPED, "Pressed, Released or Bumped", "TouchSensor", new MyEnumParameterType("Single", false, false, "Identification_TouchState", null, 1, 1,
            new EnumValue("Released", "0", "_Released"),
            new EnumValue("Pushed", "1", "_Pressed"),
            new EnumValue("Bumped", "2", "_Bumped")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Boolean compare result for touch condition modes, output of both Compare and
        /// ChangeState.
        /// </summary>
        public static readonly IParameterDefinition p_TouchSensor_Result = new ParameterDefinition(ParameterID.RESULT, "Result", "TouchSensor", new MyEnumParameterType("Boolean", true, false, "ValueDisplay_Boolean", "Identification_CompareResult", 0, 0,
            new EnumValue(null, "True", "_True"),
            new EnumValue(null, "False", "_False")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Numeric touch output, unbounded, default 0, keyed "Identification_Touch"; it follows
        /// Result in the outputs of the touch Compare modes.
        /// </summary>
        public static readonly IParameterDefinition p_TouchSensor_Compare_Value = new ParameterDefinition(ParameterID.VALUE, "Value", "TouchSensor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 0f, 0f, "default", new FloatStringMappingGroup("Identification_Touch")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Boolean touch state output of ChangeState; unlike p_TouchSensor_Compare_Value it is an
        /// enum with unnamed "True" and "False" values.
        /// </summary>
        public static readonly IParameterDefinition p_TouchSensor_State = new ParameterDefinition(ParameterID.STATE, "State", "TouchSensor", new MyEnumParameterType("Boolean", true, false, "ValueDisplay_Boolean", "Identification_Touch", 0, 0,
            new EnumValue(null, "True", "_True"),
            new EnumValue(null, "False", "_False")
        ), ParameterVisibility.NORMAL);

        /// <summary>
        /// Input port for the ultrasonic sensor, default "1.4"; ams_USDistanceCentimeters,
        /// ams_USDistanceInches and dms_USPresence reference it.
        /// </summary>
        public static readonly IPortParameterDefinition p_UltrasonicSensor_Port = new PortParameterDefinition(ParameterID.PORT, "Port", "UltrasonicSensor", new MyPortParameterType(string.Empty, PortParameterCardinality.ONE_INPUT_PORT, "1.4"), ParameterVisibility.SPECIAL);
        /// <summary>
        /// Comparison operator for ultrasonic modes with the same six values and 4, 4 integers.
        /// </summary>
        public static readonly IParameterDefinition p_UltrasonicSensor_Comparison = new ParameterDefinition(ParameterID.COMPARISON, "Comparison", "UltrasonicSensor", new MyEnumParameterType("Int32", false, false, "Identification_ComparisonType", null, 4, 4,
            new EnumValue("Equal", "0", "_Equal"),
            new EnumValue("NotEqual", "1", "_NotEqual"),
            new EnumValue("Greater", "2", "_GreaterThan"),
            new EnumValue("GreaterEqual", "3", "_GreaterEqual"),
            new EnumValue("Less", "4", "_LessThan"),
            new EnumValue("LessEqual", "5", "_LessEqual")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Centimetre threshold from 0 to infinity, default 50, keyed on COMPARISON with buckets at
        /// 20, 90, 160 and 230, lower bounds included. Example: Greater with 50 lies in [20, 90)
        /// and gives "_Greater_-1"; 160 gives "_Greater_+1".
        /// </summary>
        public static readonly IParameterDefinition p_UltrasonicSensor_ThresholdCompareCentimeters = new ParameterDefinition(ParameterID.THRESHOLD_COMPARE_CENTIMETERS, "Threshold", "UltrasonicSensor", new FloatNumericParameterType("Single", false, 0f, float.PositiveInfinity, 50f, 50f, "default", new FloatStringMappingGroup("Identification_Threshold", true, ParameterID.COMPARISON,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, 20f, false), "_Equal_-2"), new RangeStringValue(new Range(20f, true, 90f, false), "_Equal_-1"), new RangeStringValue(new Range(90f, true, 160f, false), "_Equal_0"), new RangeStringValue(new Range(160f, true, 230f, false), "_Equal_+1"), new RangeStringValue(new Range(230f, true, float.PositiveInfinity, true), "_Equal_+2")),
            new FloatStringMapping(new Range(1f, true, 1f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, 20f, false), "_NotEqual_-2"), new RangeStringValue(new Range(20f, true, 90f, false), "_NotEqual_-1"), new RangeStringValue(new Range(90f, true, 160f, false), "_NotEqual_0"), new RangeStringValue(new Range(160f, true, 230f, false), "_NotEqual_+1"), new RangeStringValue(new Range(230f, true, float.PositiveInfinity, true), "_NotEqual_+2")),
            new FloatStringMapping(new Range(2f, true, 3f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, 20f, false), "_Greater_-2"), new RangeStringValue(new Range(20f, true, 90f, false), "_Greater_-1"), new RangeStringValue(new Range(90f, true, 160f, false), "_Greater_0"), new RangeStringValue(new Range(160f, true, 230f, false), "_Greater_+1"), new RangeStringValue(new Range(230f, true, float.PositiveInfinity, true), "_Greater_+2")),
            new FloatStringMapping(new Range(4f, true, 5f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, 20f, false), "_Less_-2"), new RangeStringValue(new Range(20f, true, 90f, false), "_Less_-1"), new RangeStringValue(new Range(90f, true, 160f, false), "_Less_0"), new RangeStringValue(new Range(160f, true, 230f, false), "_Less_+1"), new RangeStringValue(new Range(230f, true, float.PositiveInfinity, true), "_Less_+2"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Boolean compare result for ultrasonic condition modes; output of the distance compare
        /// and change modes.
        /// </summary>
        public static readonly IParameterDefinition p_UltrasonicSensor_Result = new ParameterDefinition(ParameterID.RESULT, "Result", "UltrasonicSensor", new MyEnumParameterType("Boolean", true, false, "ValueDisplay_Boolean", "Identification_CompareResult", 0, 0,
            new EnumValue(null, "True", "_True"),
            new EnumValue(null, "False", "_False")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Measured distance output in the centimetre modes, unbounded, default 0, keyed
        /// "Identification_DistanceCM".
        /// </summary>
        public static readonly IParameterDefinition p_UltrasonicSensor_Distance = new ParameterDefinition(ParameterID.DISTANCE, "Distance", "UltrasonicSensor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 0f, 0f, "default", new FloatStringMappingGroup("Identification_DistanceCM")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Inch threshold from 0 to infinity, default 50, with the same bucket bounds as the colour
        /// threshold (5.5, 36.5, 62.5, 95.5), so 50 gives "_Equal_0". It shares the display name
        /// "Threshold" with the centimetre threshold; the two differ in ParameterID and buckets,
        /// not in name.
        /// </summary>
        public static readonly IParameterDefinition p_UltrasonicSensor_ThresholdCompareInches = new ParameterDefinition(ParameterID.THRESHOLD_COMPARE_INCHES, "Threshold", "UltrasonicSensor", new FloatNumericParameterType("Single", false, 0f, float.PositiveInfinity, 50f, 50f, "default", new FloatStringMappingGroup("Identification_Threshold", true, ParameterID.COMPARISON,
            new FloatStringMapping(new Range(0f, true, 0f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, 5.5f, false), "_Equal_-2"), new RangeStringValue(new Range(5.5f, true, 36.5f, false), "_Equal_-1"), new RangeStringValue(new Range(36.5f, true, 62.5f, false), "_Equal_0"), new RangeStringValue(new Range(62.5f, true, 95.5f, false), "_Equal_+1"), new RangeStringValue(new Range(95.5f, true, float.PositiveInfinity, true), "_Equal_+2")),
            new FloatStringMapping(new Range(1f, true, 1f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, 5.5f, false), "_NotEqual_-2"), new RangeStringValue(new Range(5.5f, true, 36.5f, false), "_NotEqual_-1"), new RangeStringValue(new Range(36.5f, true, 62.5f, false), "_NotEqual_0"), new RangeStringValue(new Range(62.5f, true, 95.5f, false), "_NotEqual_+1"), new RangeStringValue(new Range(95.5f, true, float.PositiveInfinity, true), "_NotEqual_+2")),
            new FloatStringMapping(new Range(2f, true, 3f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, 5.5f, false), "_Greater_-2"), new RangeStringValue(new Range(5.5f, true, 36.5f, false), "_Greater_-1"), new RangeStringValue(new Range(36.5f, true, 62.5f, false), "_Greater_0"), new RangeStringValue(new Range(62.5f, true, 95.5f, false), "_Greater_+1"), new RangeStringValue(new Range(95.5f, true, float.PositiveInfinity, true), "_Greater_+2")),
            new FloatStringMapping(new Range(4f, true, 5f, true), new RangeStringValue(new Range(float.NegativeInfinity, true, 5.5f, false), "_Less_-2"), new RangeStringValue(new Range(5.5f, true, 36.5f, false), "_Less_-1"), new RangeStringValue(new Range(36.5f, true, 62.5f, false), "_Less_0"), new RangeStringValue(new Range(62.5f, true, 95.5f, false), "_Less_+1"), new RangeStringValue(new Range(95.5f, true, float.PositiveInfinity, true), "_Less_+2"))
        )), ParameterVisibility.NORMAL);
        /// <summary>
        /// Measured distance output in the inch modes, unbounded, default 0, keyed
        /// "Identification_DistanceInches".
        /// </summary>
        public static readonly IParameterDefinition p_UltrasonicSensor_DistanceInches = new ParameterDefinition(ParameterID.DISTANCE_INCHES, "DistanceInches", "UltrasonicSensor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 0f, 0f, "default", new FloatStringMappingGroup("Identification_DistanceInches")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Boolean output that is the only output of the ComparePresence modes, which take no
        /// inputs.
        /// </summary>
        public static readonly IParameterDefinition p_UltrasonicSensor_Heard = new ParameterDefinition(ParameterID.HEARD, "Heard", "UltrasonicSensor", new MyEnumParameterType("Boolean", true, false, "ValueDisplay_Boolean", "Identification_UltrasoundDetected", 0, 0,
            new EnumValue(null, "True", "_True"),
            new EnumValue(null, "False", "_False")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Change direction for the ultrasonic Change modes, "Int32", "Up" 0, "Down" 1, "Both" 2.
        /// </summary>
        public static readonly IParameterDefinition p_UltrasonicSensor_Direction = new ParameterDefinition(ParameterID.DIRECTION, "Direction", "UltrasonicSensor", new MyEnumParameterType("Int32", false, false, "Identification_WaitForChange", null, 2, 2,
            new EnumValue("Up", "0", "_Up"),
            new EnumValue("Down", "1", "_Down"),
            new EnumValue("Both", "2", "_Both")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Distance change amount, unbounded, default 10; second input of both ultrasonic Change
        /// modes.
        /// </summary>
        public static readonly IParameterDefinition p_UltrasonicSensor_Change = new ParameterDefinition(ParameterID.CHANGE, "Change", "UltrasonicSensor", new FloatNumericParameterType("Single", false, float.NegativeInfinity, float.PositiveInfinity, 10f, 10f, "default", new FloatStringMappingGroup("Identification_Numeric")), ParameterVisibility.NORMAL);

        /// <summary>
        /// Wait time for the Wait Timer mode: non-negative, default 1, no value buckets; the timer
        /// mode's only input.
        /// </summary>
        public static readonly IParameterDefinition p_Wait_HowLong = new ParameterDefinition(ParameterID.HOW_LONG, "How Long", "Wait", new FloatNumericParameterType("Single", false, 0f, float.PositiveInfinity, 1f, 1f, "default", new FloatStringMappingGroup("Identification_Time")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Boolean result of the Wait Timer mode, keyed only "ValueDisplay_Boolean" with no second
        /// key.
        /// </summary>
        public static readonly IParameterDefinition p_Wait_Timer_Result = new ParameterDefinition(ParameterID.RESULT, "Result", "Wait", new MyEnumParameterType("Boolean", true, false, "ValueDisplay_Boolean", null, 0, 0,
            new EnumValue(null, "True", "_True"),
            new EnumValue(null, "False", "_False")
        ), ParameterVisibility.NORMAL);

        /// <summary>
        /// Boolean result shared as the only output of the Unlimited, Count and Time loop modes.
        /// </summary>
        public static readonly IParameterDefinition p_LoopCondition_Result = new ParameterDefinition(ParameterID.RESULT, "Result", "LoopCondition", new MyEnumParameterType("Boolean", true, false, "ValueDisplay_Boolean", null, 0, 0,
            new EnumValue(null, "True", "_True"),
            new EnumValue(null, "False", "_False")
        ), ParameterVisibility.NORMAL);
        /// <summary>
        /// Iteration count for the Count loop mode: the only numeric definition here with type name
        /// "Int32" and true as its second argument; range 0 to infinity, default 1.
        /// </summary>
        public static readonly IParameterDefinition p_LoopCondition_Count_IterationsToRun = new ParameterDefinition(ParameterID.ITERATIONS_TO_RUN, "Iterations To Run", "LoopCondition", new FloatNumericParameterType("Int32", true, 0f, float.PositiveInfinity, 1f, 1f, "default", new FloatStringMappingGroup("Identification_Count")), ParameterVisibility.NORMAL);
        /// <summary>
        /// Loop time for the Time loop mode: non-negative, default 5, against 1 for p_Wait_HowLong,
        /// though both use ParameterID.HOW_LONG.
        /// </summary>
        public static readonly IParameterDefinition p_LoopCondition_Time_HowLong = new ParameterDefinition(ParameterID.HOW_LONG, "How Long", "LoopCondition", new FloatNumericParameterType("Single", false, 0f, float.PositiveInfinity, 5f, 5f, "default", new FloatStringMappingGroup("Identification_Time")), ParameterVisibility.NORMAL);

        /* BLOCK TYPES */

        public static readonly BlockModeDefinition m_MediumMotor_Stop = new BlockModeDefinition("Stop", "MediumMotor", "MediumMotorStop.gvi", new byte[] { 0x8 }, p_MediumMotor_MotorPort, new IParameterDefinition[] { p_MediumMotor_BrakeAtEnd }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MediumMotor_Stop(ports[0], (int)parameters[0]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MediumMotor_Stop(out ports[0], out int brakeAtEnd); parameters[0] = brakeAtEnd; }
        );
        /// <summary>
        /// MediumMotor Unlimited mode. Arguments are mode name, block name, a .gvi file name, the
        /// hardware numbers accepted (0x8, the number hardwareTypes gives "MediumMotor"), the port
        /// parameter, the input parameters, an empty output array, then two lambdas. The first
        /// unpacks ports[0] and parameters[0] as a float for IBlockModeVisitor; the second asks
        /// IBlockModeOutVisitor for the same values through out arguments and stores them back at
        /// the same indices, so both lambdas and the array order must agree.
        /// </summary>
        public static readonly BlockModeDefinition m_MediumMotor_Unlimited = new BlockModeDefinition("Unlimited", "MediumMotor", "MediumMotorUnlimited.gvi", new byte[] { 0x8 }, p_MediumMotor_MotorPort, new IParameterDefinition[] { p_MediumMotor_Speed }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MediumMotor_Unlimited(ports[0], (float)parameters[0]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MediumMotor_Unlimited(out ports[0], out float speed); parameters[0] = speed; }
        );
        /// <summary>
        /// Time mode with three inputs at slots 0, 1, 2: Speed, Seconds, Brake At End. The in
        /// lambda casts slots 0 and 1 to float and 2 to int; the out lambda writes speed, seconds
        /// and brakeAtEnd back into the same slots. ports[0] receives its out value directly, since
        /// C# allows an array element as an out argument, so the caller's ports array is updated in
        /// place.
        /// </summary>
        public static readonly BlockModeDefinition m_MediumMotor_Time = new BlockModeDefinition("Time", "MediumMotor", "MediumMotorTime.gvi", new byte[] { 0x8 }, p_MediumMotor_MotorPort, new IParameterDefinition[] { p_MediumMotor_Speed, p_MediumMotor_Seconds, p_MediumMotor_BrakeAtEnd }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MediumMotor_Time(ports[0], (float)parameters[0], (float)parameters[1], (int)parameters[2]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MediumMotor_Time(out ports[0], out float speed, out float seconds, out int brakeAtEnd); parameters[0] = speed; parameters[1] = seconds; parameters[2] = brakeAtEnd; }
        );
        /// <summary>
        /// Degrees mode, laid out like Time with Degrees in slot 1. A parameters array shorter than
        /// three throws IndexOutOfRangeException in either lambda, so callers must size it to the
        /// mode's parameter count.
        /// </summary>
        public static readonly BlockModeDefinition m_MediumMotor_Degrees = new BlockModeDefinition("Degrees", "MediumMotor", "MediumMotorDistance.gvi", new byte[] { 0x8 }, p_MediumMotor_MotorPort, new IParameterDefinition[] { p_MediumMotor_Speed, p_MediumMotor_Degrees, p_MediumMotor_BrakeAtEnd }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MediumMotor_Degrees(ports[0], (float)parameters[0], (float)parameters[1], (int)parameters[2]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MediumMotor_Degrees(out ports[0], out float speed, out float degrees, out int brakeAtEnd); parameters[0] = speed; parameters[1] = degrees; parameters[2] = brakeAtEnd; }
        );
        /// <summary>
        /// Rotations mode with Rotations in slot 1; this is the mode given as the MediumMotor
        /// block's default in ACTION_BLOCK_TYPES.
        /// </summary>
        public static readonly BlockModeDefinition m_MediumMotor_Rotations = new BlockModeDefinition("Rotations", "MediumMotor", "MediumMotorDistanceRotations.gvi", new byte[] { 0x8 }, p_MediumMotor_MotorPort, new IParameterDefinition[] { p_MediumMotor_Speed, p_MediumMotor_Rotations, p_MediumMotor_BrakeAtEnd }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MediumMotor_Rotations(ports[0], (float)parameters[0], (float)parameters[1], (int)parameters[2]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MediumMotor_Rotations(out ports[0], out float speed, out float rotations, out int brakeAtEnd); parameters[0] = speed; parameters[1] = rotations; parameters[2] = brakeAtEnd; }
        );

        /// <summary>
        /// Motor Stop mode with Brake At End as its only parameter. Its hardware number 0x7 matches
        /// the "Motor" entry of hardwareTypes, as in every Motor, Move and MoveTank mode.
        /// </summary>
        public static readonly BlockModeDefinition m_Motor_Stop = new BlockModeDefinition("Stop", "Motor", "MotorStop.gvi", new byte[] { 0x7 }, p_Motor_MotorPort, new IParameterDefinition[] { p_Motor_BrakeAtEnd }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Motor_Stop(ports[0], (int)parameters[0]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Motor_Stop(out ports[0], out int brakeAtEnd); parameters[0] = brakeAtEnd; }
        );
        /// <summary>
        /// Motor Unlimited mode: Speed only, with no duration or brake parameter, so the visitor
        /// receives just the port and the speed.
        /// </summary>
        public static readonly BlockModeDefinition m_Motor_Unlimited = new BlockModeDefinition("Unlimited", "Motor", "MotorUnlimited.gvi", new byte[] { 0x7 }, p_Motor_MotorPort, new IParameterDefinition[] { p_Motor_Speed }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Motor_Unlimited(ports[0], (float)parameters[0]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Motor_Unlimited(out ports[0], out float speed); parameters[0] = speed; }
        );
        /// <summary>
        /// Motor Time mode: Speed, Seconds, Brake At End at slots 0 to 2, unboxed as float, float,
        /// int.
        /// </summary>
        public static readonly BlockModeDefinition m_Motor_Time = new BlockModeDefinition("Time", "Motor", "MotorTime.gvi", new byte[] { 0x7 }, p_Motor_MotorPort, new IParameterDefinition[] { p_Motor_Speed, p_Motor_Time_Seconds, p_Motor_BrakeAtEnd }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Motor_Time(ports[0], (float)parameters[0], (float)parameters[1], (int)parameters[2]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Motor_Time(out ports[0], out float speed, out float seconds, out int brakeAtEnd); parameters[0] = speed; parameters[1] = seconds; parameters[2] = brakeAtEnd; }
        );
        /// <summary>
        /// Motor Degrees mode, same layout as Time with Degrees in slot 1.
        /// </summary>
        public static readonly BlockModeDefinition m_Motor_Degrees = new BlockModeDefinition("Degrees", "Motor", "MotorDistance.gvi", new byte[] { 0x7 }, p_Motor_MotorPort, new IParameterDefinition[] { p_Motor_Speed, p_Motor_Degrees_Degrees, p_Motor_BrakeAtEnd }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Motor_Degrees(ports[0], (float)parameters[0], (float)parameters[1], (int)parameters[2]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Motor_Degrees(out ports[0], out float speed, out float degrees, out int brakeAtEnd); parameters[0] = speed; parameters[1] = degrees; parameters[2] = brakeAtEnd; }
        );
        /// <summary>
        /// Motor Rotations mode with Rotations in slot 1; the Motor block's default mode.
        /// </summary>
        public static readonly BlockModeDefinition m_Motor_Rotations = new BlockModeDefinition("Rotations", "Motor", "MotorDistanceRotations.gvi", new byte[] { 0x7 }, p_Motor_MotorPort, new IParameterDefinition[] { p_Motor_Speed, p_Motor_Rotations_Rotations, p_Motor_BrakeAtEnd }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Motor_Rotations(ports[0], (float)parameters[0], (float)parameters[1], (int)parameters[2]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Motor_Rotations(out ports[0], out float speed, out float rotations, out int brakeAtEnd); parameters[0] = speed; parameters[1] = rotations; parameters[2] = brakeAtEnd; }
        );
        /// <summary>
        /// Move Stop mode. Move lambdas read two ports, ports[0] and ports[1], and the out lambda
        /// writes both back through two out arguments; Brake At End is parameters[0].
        /// </summary>
        public static readonly BlockModeDefinition m_Move_Stop = new BlockModeDefinition("Stop", "Move", "MoveStop.gvi", new byte[] { 0x7 }, p_Move_Ports, new IParameterDefinition[] { p_Move_BrakeAtEnd }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Move_Stop(ports[0], ports[1], (int)parameters[0]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Move_Stop(out ports[0], out ports[1], out int brakeAtEnd); parameters[0] = brakeAtEnd; }
        );
        /// <summary>
        /// Move Unlimited mode: Steering at slot 0 and Speed at slot 1, both floats; there is no
        /// brake parameter.
        /// </summary>
        public static readonly BlockModeDefinition m_Move_Unlimited = new BlockModeDefinition("Unlimited", "Move", "MoveUnlimited.gvi", new byte[] { 0x7 }, p_Move_Ports, new IParameterDefinition[] { p_Move_Steering, p_Move_Speed }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Move_Unlimited(ports[0], ports[1], (float)parameters[0], (float)parameters[1]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Move_Unlimited(out ports[0], out ports[1], out float steering, out float speed); parameters[0] = steering; parameters[1] = speed; }
        );
        /// <summary>
        /// Move Time mode: Steering, Speed, Seconds, Brake At End at slots 0 to 3, the first three
        /// as floats and the last as int.
        /// </summary>
        public static readonly BlockModeDefinition m_Move_Time = new BlockModeDefinition("Time", "Move", "MoveTime.gvi", new byte[] { 0x7 }, p_Move_Ports, new IParameterDefinition[] { p_Move_Steering, p_Move_Speed, p_Move_Seconds, p_Move_BrakeAtEnd }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Move_Time(ports[0], ports[1], (float)parameters[0], (float)parameters[1], (float)parameters[2], (int)parameters[3]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Move_Time(out ports[0], out ports[1], out float steering, out float speed, out float seconds, out int brakeAtEnd); parameters[0] = steering; parameters[1] = speed; parameters[2] = seconds; parameters[3] = brakeAtEnd; }
        );
        /// <summary>
        /// Move Degrees mode, laid out like Time with Degrees at slot 2.
        /// </summary>
        public static readonly BlockModeDefinition m_Move_Degrees = new BlockModeDefinition("Degrees", "Move", "MoveDistance.gvi", new byte[] { 0x7 }, p_Move_Ports, new IParameterDefinition[] { p_Move_Steering, p_Move_Speed, p_Move_Degrees, p_Move_BrakeAtEnd }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Move_Degrees(ports[0], ports[1], (float)parameters[0], (float)parameters[1], (float)parameters[2], (int)parameters[3]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Move_Degrees(out ports[0], out ports[1], out float steering, out float speed, out float degrees, out int brakeAtEnd); parameters[0] = steering; parameters[1] = speed; parameters[2] = degrees; parameters[3] = brakeAtEnd; }
        );
        /// <summary>
        /// Move Rotations mode with Rotations at slot 2; the Move block's default mode.
        /// </summary>
        public static readonly BlockModeDefinition m_Move_Rotations = new BlockModeDefinition("Rotations", "Move", "MoveDistanceRotations.gvi", new byte[] { 0x7 }, p_Move_Ports, new IParameterDefinition[] { p_Move_Steering, p_Move_Speed, p_Move_Rotations, p_Move_BrakeAtEnd }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Move_Rotations(ports[0], ports[1], (float)parameters[0], (float)parameters[1], (float)parameters[2], (int)parameters[3]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Move_Rotations(out ports[0], out ports[1], out float steering, out float speed, out float rotations, out int brakeAtEnd); parameters[0] = steering; parameters[1] = speed; parameters[2] = rotations; parameters[3] = brakeAtEnd; }
        );

        /// <summary>
        /// MoveTank Stop mode: two ports and Brake At End as parameters[0].
        /// </summary>
        public static readonly BlockModeDefinition m_MoveTank_Stop = new BlockModeDefinition("Stop", "MoveTank", "MoveTankStop.gvi", new byte[] { 0x7 }, p_MoveTank_Ports, new IParameterDefinition[] { p_MoveTank_BrakeAtEnd }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MoveTank_Stop(ports[0], ports[1], (int)parameters[0]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MoveTank_Stop(out ports[0], out ports[1], out int brakeAtEnd); parameters[0] = brakeAtEnd; }
        );
        /// <summary>
        /// MoveTank Unlimited mode: left speed at slot 0, right speed at slot 1, no brake.
        /// </summary>
        public static readonly BlockModeDefinition m_MoveTank_Unlimited = new BlockModeDefinition("Unlimited", "MoveTank", "MoveTankMode.gvi", new byte[] { 0x7 }, p_MoveTank_Ports, new IParameterDefinition[] { p_MoveTank_SpeedLeft, p_MoveTank_SpeedRight }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MoveTank_Unlimited(ports[0], ports[1], (float)parameters[0], (float)parameters[1]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MoveTank_Unlimited(out ports[0], out ports[1], out float speedLeft, out float speedRight); parameters[0] = speedLeft; parameters[1] = speedRight; }
        );
        /// <summary>
        /// MoveTank Time mode: both speeds, Seconds and Brake At End at slots 0 to 3.
        /// </summary>
        public static readonly BlockModeDefinition m_MoveTank_Time = new BlockModeDefinition("Time", "MoveTank", "MoveTankTime.gvi", new byte[] { 0x7 }, p_MoveTank_Ports, new IParameterDefinition[] { p_MoveTank_SpeedLeft, p_MoveTank_SpeedRight, p_MoveTank_Time_Seconds, p_MoveTank_BrakeAtEnd }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MoveTank_Time(ports[0], ports[1], (float)parameters[0], (float)parameters[1], (float)parameters[2], (int)parameters[3]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MoveTank_Time(out ports[0], out ports[1], out float speedLeft, out float speedRight, out float seconds, out int brakeAtEnd); parameters[0] = speedLeft; parameters[1] = speedRight; parameters[2] = seconds; parameters[3] = brakeAtEnd; }
        );
        /// <summary>
        /// MoveTank Degrees mode, same layout with Degrees at slot 2.
        /// </summary>
        public static readonly BlockModeDefinition m_MoveTank_Degrees = new BlockModeDefinition("Degrees", "MoveTank", "MoveTankDistance.gvi", new byte[] { 0x7 }, p_MoveTank_Ports, new IParameterDefinition[] { p_MoveTank_SpeedLeft, p_MoveTank_SpeedRight, p_MoveTank_Degrees_Degrees, p_MoveTank_BrakeAtEnd }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MoveTank_Degrees(ports[0], ports[1], (float)parameters[0], (float)parameters[1], (float)parameters[2], (int)parameters[3]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MoveTank_Degrees(out ports[0], out ports[1], out float speedLeft, out float speedRight, out float degrees, out int brakeAtEnd); parameters[0] = speedLeft; parameters[1] = speedRight; parameters[2] = degrees; parameters[3] = brakeAtEnd; }
        );
        /// <summary>
        /// MoveTank Rotations mode with Rotations at slot 2; the MoveTank block's default mode.
        /// </summary>
        public static readonly BlockModeDefinition m_MoveTank_Rotations = new BlockModeDefinition("Rotations", "MoveTank", "MoveTankDistanceRotations.gvi", new byte[] { 0x7 }, p_MoveTank_Ports, new IParameterDefinition[] { p_MoveTank_SpeedLeft, p_MoveTank_SpeedRight, p_MoveTank_Rotations_Rotations, p_MoveTank_BrakeAtEnd }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MoveTank_Rotations(ports[0], ports[1], (float)parameters[0], (float)parameters[1], (float)parameters[2], (int)parameters[3]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_MoveTank_Rotations(out ports[0], out ports[1], out float speedLeft, out float speedRight, out float rotations, out int brakeAtEnd); parameters[0] = speedLeft; parameters[1] = speedRight; parameters[2] = rotations; parameters[3] = brakeAtEnd; }
        );

        /// <summary>
        /// Display File mode. Display modes pass null for both the hardware numbers and the port,
        /// and their lambdas never touch the ports array. This one reads filename (string), clear
        /// screen (int), and X and Y (float) from slots 0 to 3; it is the Display block's default
        /// mode.
        /// </summary>
        public static readonly BlockModeDefinition m_Display_File = new BlockModeDefinition("File", "Display", "DisplayFile.gvi", null, null, new IParameterDefinition[] { p_Display_File_Filename, p_Display_ClearScreen, p_Display_X, p_Display_Y }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Display_File((string)parameters[0], (int)parameters[1], (float)parameters[2], (float)parameters[3]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Display_File(out string filename, out int clearScreen, out float x, out float y); parameters[0] = filename; parameters[1] = clearScreen; parameters[2] = x; parameters[3] = y; }
        );
        /// <summary>
        /// Display String mode with six slots: text, clear screen, X, Y, invert colour, size. It
        /// and StringGrid hand the visitor the same argument types in the same order; they differ
        /// only in slots 2 and 3 holding X and Y here and Column and Row there.
        /// </summary>
        public static readonly BlockModeDefinition m_Display_String = new BlockModeDefinition("String", "Display", "DisplayString.gvi", null, null, new IParameterDefinition[] { p_Display_Text, p_Display_ClearScreen, p_Display_X, p_Display_Y, p_Display_InvertColor, p_Display_Size }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Display_String((string)parameters[0], (int)parameters[1], (float)parameters[2], (float)parameters[3], (int)parameters[4], (int)parameters[5]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Display_String(out string text, out int clearScreen, out float x, out float y, out int invertColor, out int size); parameters[0] = text; parameters[1] = clearScreen; parameters[2] = x; parameters[3] = y; parameters[4] = invertColor; parameters[5] = size; }
        );
        /// <summary>
        /// Display StringGrid mode: text, clear screen, column, row, invert colour, size, each
        /// unboxed as in the String mode.
        /// </summary>
        public static readonly BlockModeDefinition m_Display_StringGrid = new BlockModeDefinition("StringGrid", "Display", "DisplayStringGrid.gvi", null, null, new IParameterDefinition[] { p_Display_Text, p_Display_ClearScreen, p_Display_StringGrid_Column, p_Display_StringGrid_Row, p_Display_InvertColor, p_Display_Size }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Display_StringGrid((string)parameters[0], (int)parameters[1], (float)parameters[2], (float)parameters[3], (int)parameters[4], (int)parameters[5]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Display_StringGrid(out string text, out int clearScreen, out float column, out float row, out int invertColor, out int size); parameters[0] = text; parameters[1] = clearScreen; parameters[2] = column; parameters[3] = row; parameters[4] = invertColor; parameters[5] = size; }
        );
        /// <summary>
        /// Display Line mode: clear screen first, then X1, Y1, X2, Y2 as floats, then invert
        /// colour.
        /// </summary>
        public static readonly BlockModeDefinition m_Display_Line = new BlockModeDefinition("Line", "Display", "DisplayLine.gvi", null, null, new IParameterDefinition[] { p_Display_ClearScreen, p_Display_Line_X1, p_Display_Line_Y1, p_Display_Line_X2, p_Display_Line_Y2, p_Display_InvertColor }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Display_Line((int)parameters[0], (float)parameters[1], (float)parameters[2], (float)parameters[3], (float)parameters[4], (int)parameters[5]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Display_Line(out int clearScreen, out float x1, out float y1, out float x2, out float y2, out int invertColor); parameters[0] = clearScreen; parameters[1] = x1; parameters[2] = y1; parameters[3] = x2; parameters[4] = y2; parameters[5] = invertColor; }
        );
        /// <summary>
        /// Display Circle mode: clear screen, X, Y, radius, fill, invert colour.
        /// </summary>
        public static readonly BlockModeDefinition m_Display_Circle = new BlockModeDefinition("Circle", "Display", "DisplayCircle.gvi", null, null, new IParameterDefinition[] { p_Display_ClearScreen, p_Display_X, p_Display_Y, p_Display_Circle_Radius, p_Display_Fill, p_Display_InvertColor }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Display_Circle((int)parameters[0], (float)parameters[1], (float)parameters[2], (float)parameters[3], (int)parameters[4], (int)parameters[5]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Display_Circle(out int clearScreen, out float x, out float y, out float radius, out int fill, out int invertColor); parameters[0] = clearScreen; parameters[1] = x; parameters[2] = y; parameters[3] = radius; parameters[4] = fill; parameters[5] = invertColor; }
        );
        /// <summary>
        /// Display Rectangle mode, the longest here with seven slots: clear screen, X, Y, width,
        /// height, fill, invert colour; the out lambda therefore needs a parameters array of at
        /// least seven.
        /// </summary>
        public static readonly BlockModeDefinition m_Display_Rectangle = new BlockModeDefinition("Rectangle", "Display", "DisplayRect.gvi", null, null, new IParameterDefinition[] { p_Display_ClearScreen, p_Display_X, p_Display_Y, p_Display_Rectangle_Width, p_Display_Rectangle_Height, p_Display_Fill, p_Display_InvertColor }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Display_Rectangle((int)parameters[0], (float)parameters[1], (float)parameters[2], (float)parameters[3], (float)parameters[4], (int)parameters[5], (int)parameters[6]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Display_Rectangle(out int clearScreen, out float x, out float y, out float width, out float height, out int fill, out int invertColor); parameters[0] = clearScreen; parameters[1] = x; parameters[2] = y; parameters[3] = width; parameters[4] = height; parameters[5] = fill; parameters[6] = invertColor; }
        );
        /// <summary>
        /// Display Point mode: clear screen, X, Y, invert colour.
        /// </summary>
        public static readonly BlockModeDefinition m_Display_Point = new BlockModeDefinition("Point", "Display", "DisplayPoint.gvi", null, null, new IParameterDefinition[] { p_Display_ClearScreen, p_Display_X, p_Display_Y, p_Display_InvertColor }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Display_Point((int)parameters[0], (float)parameters[1], (float)parameters[2], (int)parameters[3]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Display_Point(out int clearScreen, out float x, out float y, out int invertColor); parameters[0] = clearScreen; parameters[1] = x; parameters[2] = y; parameters[3] = invertColor; }
        );
        /// <summary>
        /// Display Clear mode with no parameters; both lambdas ignore the ports and parameters
        /// arrays entirely, so any array, even null, passes through them untouched.
        /// </summary>
        public static readonly BlockModeDefinition m_Display_Clear = new BlockModeDefinition("Clear", "Display", "DisplayClear.gvi", null, null, new IParameterDefinition[] { }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Display_Clear(); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Display_Clear(); }
        );

        /// <summary>
        /// Sound Stop mode with no parameters; like Display Clear, its lambdas ignore both arrays.
        /// </summary>
        public static readonly BlockModeDefinition m_Sound_Stop = new BlockModeDefinition("Stop", "Sound", "PlaySoundStop.gvi", null, null, new IParameterDefinition[] { }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Sound_Stop(); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Sound_Stop(); }
        );
        /// <summary>
        /// Sound File mode: name (string), volume (float), play type (int) at slots 0 to 2; the
        /// Sound block's default mode.
        /// </summary>
        public static readonly BlockModeDefinition m_Sound_File = new BlockModeDefinition("File", "Sound", "PlaySoundFile.gvi", null, null, new IParameterDefinition[] { p_Sound_File_Name, p_Sound_Volume, p_Sound_PlayType }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Sound_File((string)parameters[0], (float)parameters[1], (int)parameters[2]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Sound_File(out string name, out float volume, out int playType); parameters[0] = name; parameters[1] = volume; parameters[2] = playType; }
        );
        /// <summary>
        /// Sound Tone mode: frequency, duration, volume as floats and play type as int, at slots 0
        /// to 3.
        /// </summary>
        public static readonly BlockModeDefinition m_Sound_Tone = new BlockModeDefinition("Tone", "Sound", "PlayTone.gvi", null, null, new IParameterDefinition[] { p_Sound_Tone_Frequency, p_Sound_Duration, p_Sound_Volume, p_Sound_PlayType }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Sound_Tone((float)parameters[0], (float)parameters[1], (float)parameters[2], (int)parameters[3]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Sound_Tone(out float frequency, out float duration, out float volume, out int playType); parameters[0] = frequency; parameters[1] = duration; parameters[2] = volume; parameters[3] = playType; }
        );
        /// <summary>
        /// Sound Note mode: note name (string), duration, volume, play type; the same slots as Tone
        /// except that slot 0 holds a string.
        /// </summary>
        public static readonly BlockModeDefinition m_Sound_Note = new BlockModeDefinition("Note", "Sound", "PlayNote.gvi", null, null, new IParameterDefinition[] { p_Sound_Note_Note, p_Sound_Duration, p_Sound_Volume, p_Sound_PlayType }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Sound_Note((string)parameters[0], (float)parameters[1], (float)parameters[2], (int)parameters[3]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Sound_Note(out string note, out float duration, out float volume, out int playType); parameters[0] = note; parameters[1] = duration; parameters[2] = volume; parameters[3] = playType; }
        );
        /// <summary>
        /// Sound Record mode: recorded sound (SoundRecordValue), volume, play type. The out lambda
        /// stores the visitor's SoundRecordValue back into slot 0, so later casts there succeed.
        /// </summary>
        public static readonly BlockModeDefinition m_Sound_Record = new BlockModeDefinition("Record", "Sound", "PlayRecordedSoundFile.gvi", null, null, new IParameterDefinition[] { p_Sound_Record_RecordedSound, p_Sound_Volume, p_Sound_PlayType }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Sound_Record((SoundRecordValue)parameters[0], (float)parameters[1], (int)parameters[2]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Sound_Record(out SoundRecordValue recordedSound, out float volume, out int playType); parameters[0] = recordedSound; parameters[1] = volume; parameters[2] = playType; }
        );

        /// <summary>
        /// LED Off mode with no parameters; its lambdas ignore both arrays.
        /// </summary>
        public static readonly BlockModeDefinition m_LED_Off = new BlockModeDefinition("Off", "LED", "LedOff.gvi", null, null, new IParameterDefinition[] { }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_LED_Off(); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_LED_Off(); }
        );
        /// <summary>
        /// LED On mode: colour and pulse, both unboxed as int; the LED block's default mode.
        /// </summary>
        public static readonly BlockModeDefinition m_LED_On = new BlockModeDefinition("On", "LED", "LedOn.gvi", null, null, new IParameterDefinition[] { p_LED_On_Color, p_LED_On_Pulse }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_LED_On((int)parameters[0], (int)parameters[1]); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_LED_On(out int color, out int pulse); parameters[0] = color; parameters[1] = pulse; }
        );
        /// <summary>
        /// LED Reset mode with no parameters; its lambdas ignore both arrays.
        /// </summary>
        public static readonly BlockModeDefinition m_LED_Reset = new BlockModeDefinition("Reset", "LED", "LedReset.gvi", null, null, new IParameterDefinition[] { }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_LED_Reset(); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_LED_Reset(); }
        );



        /// <summary>
        /// Discrete measurement source with no port parameter (null), read by the BrickButton
        /// Compare conditions of Wait, Loop and Switch, each through a DiscreteMembershipCondition.
        /// </summary>
        public static readonly DiscreteMeasurementSource dms_BrickButtonsCheck = new DiscreteMeasurementSource("Brick-Buttons-Check", null);
        /// <summary>
        /// Portless discrete source used by the ChangeBrickButton wait mode, through a
        /// DiscreteChangeCondition, and directly by the Switch BrickButton Measure selector.
        /// </summary>
        public static readonly DiscreteMeasurementSource dms_PressedBrickButton = new DiscreteMeasurementSource("Pressed-Brick-Button", null);
        /// <summary>
        /// Discrete colour source tied to p_ColorSensor_Port; shared by CompareColor (membership),
        /// ChangeColor (change) and the MeasureColor selector, so all three read the same source
        /// object.
        /// </summary>
        public static readonly DiscreteMeasurementSource dms_Color = new DiscreteMeasurementSource("Color", p_ColorSensor_Port);
        /// <summary>
        /// Analog source built from a name, an optional SensorSubType (null here) and a port
        /// parameter. Reflected-light compare modes wrap it in an AbsoluteCondition and the
        /// reflected-light change mode in a RelativeCondition.
        /// </summary>
        public static readonly AnalogMeasurementSource ams_ReflectedLight = new AnalogMeasurementSource("Reflected-Light", null, p_ColorSensor_Port);
        /// <summary>
        /// Analog ambient-light source on the colour port, used the same two ways as
        /// ams_ReflectedLight.
        /// </summary>
        public static readonly AnalogMeasurementSource ams_AmbientLight = new AnalogMeasurementSource("Ambient-Light", null, p_ColorSensor_Port);
        /// <summary>
        /// Analog gyro angle source on the gyro port, used by CompareAngle and ChangeAngle.
        /// </summary>
        public static readonly AnalogMeasurementSource ams_GyroAngle = new AnalogMeasurementSource("Gyro-Angle", null, p_Gyro_Port);
        /// <summary>
        /// Analog gyro rate source on the gyro port, used by CompareRate and ChangeRate.
        /// </summary>
        public static readonly AnalogMeasurementSource ams_GyroRate = new AnalogMeasurementSource("Gyro-Rate", null, p_Gyro_Port);
        /// <summary>
        /// Analog infrared proximity source, used by CompareProximity and ChangeProximity.
        /// </summary>
        public static readonly AnalogMeasurementSource ams_IRProximity = new AnalogMeasurementSource("IR-Proximity", null, p_InfraredSensor_Port);
        /// <summary>
        /// Analog beacon heading source on the infrared port, used by CompareBeaconSeekerHeading
        /// and ChangeHeading.
        /// </summary>
        public static readonly AnalogMeasurementSource ams_IRBeaconHeading = new AnalogMeasurementSource("IR-Beacon-Heading", null, p_InfraredSensor_Port);
        /// <summary>
        /// Analog beacon proximity source, used by CompareBeaconSeekerProximity and
        /// ChangeBeaconProximity.
        /// </summary>
        public static readonly AnalogMeasurementSource ams_IRBeaconProximity = new AnalogMeasurementSource("IR-Beacon-Proximity", null, p_InfraredSensor_Port);
        /// <summary>
        /// Discrete remote source on the infrared port, used by CompareRemote (membership),
        /// ChangeRemote (change) and the MeasureBeaconRemote selector.
        /// </summary>
        public static readonly DiscreteMeasurementSource dms_IRRemote = new DiscreteMeasurementSource("IR-Remote", p_InfraredSensor_Port);
        /// <summary>
        /// Analog motor degrees source whose port parameter is p_RotationSensor_MotorPort, used by
        /// CompareDegrees and ChangeDegrees.
        /// </summary>
        public static readonly AnalogMeasurementSource ams_MotorDegrees = new AnalogMeasurementSource("Motor-Degrees", null, p_RotationSensor_MotorPort);
        /// <summary>
        /// Analog motor rotations source on the same motor port, used by CompareRotation and
        /// ChangeRotation.
        /// </summary>
        public static readonly AnalogMeasurementSource ams_MotorRotations = new AnalogMeasurementSource("Motor-Rotations", null, p_RotationSensor_MotorPort);
        /// <summary>
        /// Analog motor speed source on the same motor port, used by CompareCurrentSpeed and
        /// ChangeSpeed.
        /// </summary>
        public static readonly AnalogMeasurementSource ams_MotorSpeed = new AnalogMeasurementSource("Motor-Speed", null, p_RotationSensor_MotorPort);
        /// <summary>
        /// Discrete touch source on the touch port, used by the touch Compare modes (membership)
        /// and ChangeState (change).
        /// </summary>
        public static readonly DiscreteMeasurementSource dms_Touch = new DiscreteMeasurementSource("Touch", p_TouchSensor_Port);
        /// <summary>
        /// Ultrasonic distance source in centimetres. It shares the name "US-Distance" with
        /// ams_USDistanceInches; the two differ only in their SensorSubType, "units" set to "cm" or
        /// "inch", so the name alone does not tell them apart.
        /// </summary>
        public static readonly AnalogMeasurementSource ams_USDistanceCentimeters = new AnalogMeasurementSource("US-Distance", new SensorSubType("units", "cm"), p_UltrasonicSensor_Port);
        /// <summary>
        /// Ultrasonic distance source in inches, same name and port as the centimetre source, with
        /// SensorSubType units "inch".
        /// </summary>
        public static readonly AnalogMeasurementSource ams_USDistanceInches = new AnalogMeasurementSource("US-Distance", new SensorSubType("units", "inch"), p_UltrasonicSensor_Port);
        /// <summary>
        /// Discrete presence source on the ultrasonic port, used only by the ComparePresence modes.
        /// </summary>
        public static readonly DiscreteMeasurementSource dms_USPresence = new DiscreteMeasurementSource("US-Presence", p_UltrasonicSensor_Port);

        /* CONDITION BLOCK TYPES */
        public static readonly ConditionBlockModeDefinition
            m_Wait_BrickButton_Compare = new ConditionBlockModeDefinition("Compare", "BrickButton", "ButtonCompare.gvi", null, null, 
                new IParameterDefinition[] { p_BrickButton_Compare_Buttons, p_BrickButton_Compare_Action },
                new IParameterDefinition[] { p_BrickButton_Result, p_BrickButton_Value },
                new DiscreteMembershipCondition(dms_BrickButtonsCheck),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_BrickButton_ChangeBrickButton = new ConditionBlockModeDefinition("ChangeBrickButton", "BrickButton", "ButtonChange.gvi", null, null,
                new IParameterDefinition[] { },
                new IParameterDefinition[] { p_BrickButton_Value, p_BrickButton_Result },
                new DiscreteChangeCondition(dms_PressedBrickButton),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_ColorSensor_CompareColor = new ConditionBlockModeDefinition("CompareColor", "ColorSensor", "ColorCompare.gvi", new byte[] { 0x1D }, p_ColorSensor_Port,
                new IParameterDefinition[] { p_ColorSensor_CompareColor_Setofcolors },
                new IParameterDefinition[] { p_ColorSensor_Result, p_ColorSensor_Color },
                new DiscreteMembershipCondition(dms_Color),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_ColorSensor_CompareReflectedLight = new ConditionBlockModeDefinition("CompareReflectedLight", "ColorSensor", "ColorReflectedIntensityCompare.gvi", new byte[] { 0x1D }, p_ColorSensor_Port,
                new IParameterDefinition[] { p_ColorSensor_Comparison, p_ColorSensor_Threshold },
                new IParameterDefinition[] { p_ColorSensor_Result, p_ColorSensor_Value },
                new AbsoluteCondition(ams_ReflectedLight),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_ColorSensor_CompareAmbientLight = new ConditionBlockModeDefinition("CompareAmbientLight", "ColorSensor", "ColorAmbientIntensityCompare.gvi", new byte[] { 0x1D }, p_ColorSensor_Port,
                new IParameterDefinition[] { p_ColorSensor_Comparison, p_ColorSensor_Threshold },
                new IParameterDefinition[] { p_ColorSensor_Result, p_ColorSensor_Value },
                new AbsoluteCondition(ams_AmbientLight),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_ColorSensor_ChangeColor = new ConditionBlockModeDefinition("ChangeColor", "ColorSensor", "ColorChange.gvi", new byte[] { 0x1D }, p_ColorSensor_Port,
                new IParameterDefinition[] { },
                new IParameterDefinition[] { p_ColorSensor_Color, p_ColorSensor_Result },
                new DiscreteChangeCondition(dms_Color),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_ColorSensor_ChangeReflectedLight = new ConditionBlockModeDefinition("ChangeReflectedLight", "ColorSensor", "ColorReflectedIntensityChange.gvi", new byte[] { 0x1D }, p_ColorSensor_Port,
                new IParameterDefinition[] { p_ColorSensor_Direction, p_ColorSensor_Amount },
                new IParameterDefinition[] { p_ColorSensor_Value, p_ColorSensor_Result },
                new RelativeCondition(ams_ReflectedLight),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_ColorSensor_ChangeAmbientLight = new ConditionBlockModeDefinition("ChangeAmbientLight", "ColorSensor", "ColorAmbientIntensityChange.gvi", new byte[] { 0x1D }, p_ColorSensor_Port,
                new IParameterDefinition[] { p_ColorSensor_Direction, p_ColorSensor_Amount },
                new IParameterDefinition[] { p_ColorSensor_Value, p_ColorSensor_Result },
                new RelativeCondition(ams_AmbientLight),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_Gyro_CompareAngle = new ConditionBlockModeDefinition("CompareAngle", "Gyro", "GyroAngleCompare.gvi", new byte[] { 0x20 }, p_Gyro_Port,
                new IParameterDefinition[] { p_Gyro_Comparison, p_Gyro_Threshold },
                new IParameterDefinition[] { p_Gyro_Result, p_Gyro_Angle },
                new AbsoluteCondition(ams_GyroAngle),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_Gyro_CompareRate = new ConditionBlockModeDefinition("CompareRate", "Gyro", "GyroRateCompare.gvi", new byte[] { 0x20 }, p_Gyro_Port,
                new IParameterDefinition[] { p_Gyro_Comparison, p_Gyro_Threshold },
                new IParameterDefinition[] { p_Gyro_Result, p_Gyro_Rate },
                new AbsoluteCondition(ams_GyroRate),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_Gyro_ChangeAngle = new ConditionBlockModeDefinition("ChangeAngle", "Gyro", "DeltaWaitGyroAngle.gvi", new byte[] { 0x20 }, p_Gyro_Port,
                new IParameterDefinition[] { p_Gyro_Direction, p_Gyro_Change },
                new IParameterDefinition[] { p_Gyro_Result, p_Gyro_Angle },
                new RelativeCondition(ams_GyroAngle),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_Gyro_ChangeRate = new ConditionBlockModeDefinition("ChangeRate", "Gyro", "DeltaWaitGyroRate.gvi", new byte[] { 0x20 }, p_Gyro_Port,
                new IParameterDefinition[] { p_Gyro_Direction, p_Gyro_Change },
                new IParameterDefinition[] { p_Gyro_Result, p_Gyro_Rate },
                new RelativeCondition(ams_GyroRate),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_InfraredSensor_CompareProximity = new ConditionBlockModeDefinition("CompareProximity", "InfraredSensor", "IRProximityCompare.gvi", new byte[] { 0x21 }, p_InfraredSensor_Port,
                new IParameterDefinition[] { p_InfraredSensor_Comparison, p_InfraredSensor_Threshold },
                new IParameterDefinition[] { p_InfraredSensor_Result, p_InfraredSensor_Proximity },
                new AbsoluteCondition(ams_IRProximity),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_InfraredSensor_CompareBeaconSeekerHeading = new ConditionBlockModeDefinition("CompareBeaconSeekerHeading", "InfraredSensor", "IRTrackerCompareHeading.gvi", new byte[] { 0x21 }, p_InfraredSensor_Port,
                new IParameterDefinition[] { p_InfraredSensor_Channel, p_InfraredSensor_Comparison, p_InfraredSensor_CompareBeaconSeekerHeading_HeadingThreshold },
                new IParameterDefinition[] { p_InfraredSensor_Result, p_InfraredSensor_Heading },
                new AbsoluteCondition(ams_IRBeaconHeading),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_InfraredSensor_CompareBeaconSeekerProximity = new ConditionBlockModeDefinition("CompareBeaconSeekerProximity", "InfraredSensor", "IRTrackerCompareProximity.gvi", new byte[] { 0x21 }, p_InfraredSensor_Port,
                new IParameterDefinition[] { p_InfraredSensor_Channel, p_InfraredSensor_Comparison, p_InfraredSensor_Threshold },
                new IParameterDefinition[] { p_InfraredSensor_Result, p_InfraredSensor_Proximity },
                new AbsoluteCondition(ams_IRBeaconProximity),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_InfraredSensor_CompareRemote = new ConditionBlockModeDefinition("CompareRemote", "InfraredSensor", "IRRemoteCompare.gvi", new byte[] { 0x21 }, p_InfraredSensor_Port,
                new IParameterDefinition[] { p_InfraredSensor_Channel, p_InfraredSensor_CompareRemote_SetofremotebuttonIDs },
                new IParameterDefinition[] { p_InfraredSensor_Result, p_InfraredSensor_Button },
                new DiscreteMembershipCondition(dms_IRRemote),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_InfraredSensor_ChangeProximity = new ConditionBlockModeDefinition("ChangeProximity", "InfraredSensor", "IRProximityChange.gvi", new byte[] { 0x21 }, p_InfraredSensor_Port,
                new IParameterDefinition[] { p_InfraredSensor_Direction, p_InfraredSensor_Amount },
                new IParameterDefinition[] { p_InfraredSensor_Proximity, p_InfraredSensor_Result },
                new RelativeCondition(ams_IRProximity),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_InfraredSensor_ChangeHeading = new ConditionBlockModeDefinition("ChangeHeading", "InfraredSensor", "IRTrackerChangeHeading.gvi", new byte[] { 0x21 }, p_InfraredSensor_Port,
                new IParameterDefinition[] { p_InfraredSensor_Channel, p_InfraredSensor_Direction, p_InfraredSensor_HeadingAmount },
                new IParameterDefinition[] { p_InfraredSensor_Result, p_InfraredSensor_Heading },
                new RelativeCondition(ams_IRBeaconHeading),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_InfraredSensor_ChangeBeaconProximity = new ConditionBlockModeDefinition("ChangeBeaconProximity", "InfraredSensor", "IRTrackerChangeProximity.gvi", new byte[] { 0x21 }, p_InfraredSensor_Port,
                new IParameterDefinition[] { p_InfraredSensor_Channel, p_InfraredSensor_Direction, p_InfraredSensor_Amount },
                new IParameterDefinition[] { p_InfraredSensor_Proximity, p_InfraredSensor_Result },
                new RelativeCondition(ams_IRBeaconProximity),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_InfraredSensor_ChangeRemote = new ConditionBlockModeDefinition("ChangeRemote", "InfraredSensor", "IRRemoteChange.gvi", new byte[] { 0x21 }, p_InfraredSensor_Port,
                new IParameterDefinition[] { p_InfraredSensor_Channel },
                new IParameterDefinition[] { p_InfraredSensor_Result, p_InfraredSensor_Button },
                new DiscreteChangeCondition(dms_IRRemote),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_RotationSensor_CompareDegrees = new ConditionBlockModeDefinition("CompareDegrees", "RotationSensor", "RotationDegreesCompare.gvi", new byte[] { 0x7, 0x8 }, p_RotationSensor_MotorPort,
                new IParameterDefinition[] { p_RotationSensor_Comparison, p_RotationSensor_ThresholdDegreesCompareDegrees },
                new IParameterDefinition[] { p_RotationSensor_Result, p_RotationSensor_Degrees },
                new AbsoluteCondition(ams_MotorDegrees),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_RotationSensor_CompareRotation = new ConditionBlockModeDefinition("CompareRotation", "RotationSensor", "RotationRotationsCompare.gvi", new byte[] { 0x7, 0x8 }, p_RotationSensor_MotorPort,
                new IParameterDefinition[] { p_RotationSensor_Comparison, p_RotationSensor_ThresholdRotationsCompareRotation },
                new IParameterDefinition[] { p_RotationSensor_Result, p_RotationSensor_Rotations },
                new AbsoluteCondition(ams_MotorRotations),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_RotationSensor_CompareCurrentSpeed = new ConditionBlockModeDefinition("CompareCurrentSpeed", "RotationSensor", "MotorSpeedCompare.gvi", new byte[] { 0x7, 0x8 }, p_RotationSensor_MotorPort,
                new IParameterDefinition[] { p_RotationSensor_Comparison, p_RotationSensor_ThresholdSpeedCompareCurrentSpeed },
                new IParameterDefinition[] { p_RotationSensor_Result, p_RotationSensor_Speed },
                new AbsoluteCondition(ams_MotorSpeed),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_RotationSensor_ChangeDegrees = new ConditionBlockModeDefinition("ChangeDegrees", "RotationSensor", "RotationDegreesChange.gvi", new byte[] { 0x7, 0x8 }, p_RotationSensor_MotorPort,
                new IParameterDefinition[] { p_RotationSensor_Direction, p_RotationSensor_Amount },
                new IParameterDefinition[] { p_RotationSensor_Degrees, p_RotationSensor_Result },
                new RelativeCondition(ams_MotorDegrees),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_RotationSensor_ChangeRotation = new ConditionBlockModeDefinition("ChangeRotation", "RotationSensor", "RotationRotationsChange.gvi", new byte[] { 0x7, 0x8 }, p_RotationSensor_MotorPort,
                new IParameterDefinition[] { p_RotationSensor_Direction, p_RotationSensor_AmountRotations },
                new IParameterDefinition[] { p_RotationSensor_Rotations, p_RotationSensor_Result },
                new RelativeCondition(ams_MotorRotations),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_RotationSensor_ChangeSpeed = new ConditionBlockModeDefinition("ChangeSpeed", "RotationSensor", "MotorSpeedChange.gvi", new byte[] { 0x7, 0x8 }, p_RotationSensor_MotorPort,
                new IParameterDefinition[] { p_RotationSensor_Direction, p_RotationSensor_Amount },
                new IParameterDefinition[] { p_RotationSensor_Speed, p_RotationSensor_Result },
                new RelativeCondition(ams_MotorSpeed),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_TouchSensor_Compare = new ConditionBlockModeDefinition("Compare", "TouchSensor", "TouchCompare.gvi", new byte[] { 0x10 }, p_TouchSensor_Port,
                new IParameterDefinition[] { p_TouchSensor_Compare_PressedReleasedorBumped },
                new IParameterDefinition[] { p_TouchSensor_Result, p_TouchSensor_Compare_Value },
                new DiscreteMembershipCondition(dms_Touch),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_TouchSensor_ChangeState = new ConditionBlockModeDefinition("ChangeState", "TouchSensor", "TouchChange.gvi", new byte[] { 0x10 }, p_TouchSensor_Port,
                new IParameterDefinition[] { },
                new IParameterDefinition[] { p_TouchSensor_Result, p_TouchSensor_State },
                new DiscreteChangeCondition(dms_Touch),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_UltrasonicSensor_CompareCentimeters = new ConditionBlockModeDefinition("CompareCentimeters", "UltrasonicSensor", "DistanceCMCompare.gvi", new byte[] { 0x1E }, p_UltrasonicSensor_Port,
                new IParameterDefinition[] { p_UltrasonicSensor_Comparison, p_UltrasonicSensor_ThresholdCompareCentimeters },
                new IParameterDefinition[] { p_UltrasonicSensor_Result, p_UltrasonicSensor_Distance },
                new AbsoluteCondition(ams_USDistanceCentimeters),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_UltrasonicSensor_CompareInches = new ConditionBlockModeDefinition("CompareInches", "UltrasonicSensor", "DistanceInchesCompare.gvi", new byte[] { 0x1E }, p_UltrasonicSensor_Port,
                new IParameterDefinition[] { p_UltrasonicSensor_Comparison, p_UltrasonicSensor_ThresholdCompareInches },
                new IParameterDefinition[] { p_UltrasonicSensor_Result, p_UltrasonicSensor_DistanceInches },
                new AbsoluteCondition(ams_USDistanceInches),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_UltrasonicSensor_ComparePresence = new ConditionBlockModeDefinition("ComparePresence", "UltrasonicSensor", "DistanceListenCompare.gvi", new byte[] { 0x1E }, p_UltrasonicSensor_Port,
                new IParameterDefinition[] { },
                new IParameterDefinition[] { p_UltrasonicSensor_Heard },
                new DiscreteMembershipCondition(dms_USPresence),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_UltrasonicSensor_ChangeDistanceCm = new ConditionBlockModeDefinition("ChangeDistanceCm", "UltrasonicSensor", "DeltaWaitDistanceCM.gvi", new byte[] { 0x1E }, p_UltrasonicSensor_Port,
                new IParameterDefinition[] { p_UltrasonicSensor_Direction, p_UltrasonicSensor_Change },
                new IParameterDefinition[] { p_UltrasonicSensor_Result, p_UltrasonicSensor_Distance },
                new RelativeCondition(ams_USDistanceCentimeters),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_UltrasonicSensor_ChangeDistanceInch = new ConditionBlockModeDefinition("ChangeDistanceInch", "UltrasonicSensor", "DeltaWaitDistanceInches.gvi", new byte[] { 0x1E }, p_UltrasonicSensor_Port,
                new IParameterDefinition[] { p_UltrasonicSensor_Direction, p_UltrasonicSensor_Change },
                new IParameterDefinition[] { p_UltrasonicSensor_Result, p_UltrasonicSensor_DistanceInches },
                new RelativeCondition(ams_USDistanceInches),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_Wait_Wait_Timer = new ConditionBlockModeDefinition("Timer", "Wait", "TimeCompare.gvi", null, null, 
                new IParameterDefinition[] { p_Wait_HowLong },
                new IParameterDefinition[] { p_Wait_Timer_Result },
                new TimeRelativeCondition(),
                WaitVisitImpl,
                WaitOutVisitImpl
            ),
            m_LoopCondition_BrickButton_Compare = new ConditionBlockModeDefinition("Compare", "BrickButton", "ButtonCompare.gvi", null, null,
                new IParameterDefinition[] { p_BrickButton_Compare_Buttons, p_BrickButton_Compare_Action },
                new IParameterDefinition[] { p_BrickButton_Result, p_BrickButton_Value },
                new DiscreteMembershipCondition(dms_BrickButtonsCheck),
                LoopVisitImpl,
                LoopOutVisitImpl
            ),
            m_LoopCondition_ColorSensor_CompareColor = new ConditionBlockModeDefinition("CompareColor", "ColorSensor", "ColorCompare.gvi", new byte[] { 0x1D }, p_ColorSensor_Port,
                new IParameterDefinition[] { p_ColorSensor_CompareColor_Setofcolors },
                new IParameterDefinition[] { p_ColorSensor_Result, p_ColorSensor_Color },
                new DiscreteMembershipCondition(dms_Color),
                LoopVisitImpl,
                LoopOutVisitImpl
            ),
            m_LoopCondition_ColorSensor_CompareReflectedLight = new ConditionBlockModeDefinition("CompareReflectedLight", "ColorSensor", "ColorReflectedIntensityCompare.gvi", new byte[] { 0x1D }, p_ColorSensor_Port,
                new IParameterDefinition[] { p_ColorSensor_Comparison, p_ColorSensor_Threshold },
                new IParameterDefinition[] { p_ColorSensor_Result, p_ColorSensor_Value },
                new AbsoluteCondition(ams_ReflectedLight),
                LoopVisitImpl,
                LoopOutVisitImpl
            ),
            m_LoopCondition_ColorSensor_CompareAmbientLight = new ConditionBlockModeDefinition("CompareAmbientLight", "ColorSensor", "ColorAmbientIntensityCompare.gvi", new byte[] { 0x1D }, p_ColorSensor_Port,
                new IParameterDefinition[] { p_ColorSensor_Comparison, p_ColorSensor_Threshold },
                new IParameterDefinition[] { p_ColorSensor_Result, p_ColorSensor_Value },
                new AbsoluteCondition(ams_AmbientLight),
                LoopVisitImpl,
                LoopOutVisitImpl
            ),
            m_LoopCondition_Gyro_CompareAngle = new ConditionBlockModeDefinition("CompareAngle", "Gyro", "GyroAngleCompare.gvi", new byte[] { 0x20 }, p_Gyro_Port,
                new IParameterDefinition[] { p_Gyro_Comparison, p_Gyro_Threshold },
                new IParameterDefinition[] { p_Gyro_Result, p_Gyro_Angle },
                new AbsoluteCondition(ams_GyroAngle),
                LoopVisitImpl,
                LoopOutVisitImpl
            ),
            m_LoopCondition_Gyro_CompareRate = new ConditionBlockModeDefinition("CompareRate", "Gyro", "GyroRateCompare.gvi", new byte[] { 0x20 }, p_Gyro_Port,
                new IParameterDefinition[] { p_Gyro_Comparison, p_Gyro_Threshold },
                new IParameterDefinition[] { p_Gyro_Result, p_Gyro_Rate },
                new AbsoluteCondition(ams_GyroRate),
                LoopVisitImpl,
                LoopOutVisitImpl
            ),
            m_LoopCondition_InfraredSensor_CompareProximity = new ConditionBlockModeDefinition("CompareProximity", "InfraredSensor", "IRProximityCompare.gvi", new byte[] { 0x21 }, p_InfraredSensor_Port,
                new IParameterDefinition[] { p_InfraredSensor_Comparison, p_InfraredSensor_Threshold },
                new IParameterDefinition[] { p_InfraredSensor_Result, p_InfraredSensor_Proximity },
                new AbsoluteCondition(ams_IRProximity),
                LoopVisitImpl,
                LoopOutVisitImpl
            ),
            m_LoopCondition_InfraredSensor_CompareBeaconSeekerHeading = new ConditionBlockModeDefinition("CompareBeaconSeekerHeading", "InfraredSensor", "IRTrackerCompareHeading.gvi", new byte[] { 0x21 }, p_InfraredSensor_Port,
                new IParameterDefinition[] { p_InfraredSensor_Channel, p_InfraredSensor_Comparison, p_InfraredSensor_CompareBeaconSeekerHeading_HeadingThreshold },
                new IParameterDefinition[] { p_InfraredSensor_Result, p_InfraredSensor_Heading },
                new AbsoluteCondition(ams_IRBeaconHeading),
                LoopVisitImpl,
                LoopOutVisitImpl
            ),
            m_LoopCondition_InfraredSensor_CompareBeaconSeekerProximity = new ConditionBlockModeDefinition("CompareBeaconSeekerProximity", "InfraredSensor", "IRTrackerCompareProximity.gvi", new byte[] { 0x21 }, p_InfraredSensor_Port,
                new IParameterDefinition[] { p_InfraredSensor_Channel, p_InfraredSensor_Comparison, p_InfraredSensor_Threshold },
                new IParameterDefinition[] { p_InfraredSensor_Result, p_InfraredSensor_Proximity },
                new AbsoluteCondition(ams_IRBeaconProximity),
                LoopVisitImpl,
                LoopOutVisitImpl
            ),
            m_LoopCondition_InfraredSensor_CompareRemote = new ConditionBlockModeDefinition("CompareRemote", "InfraredSensor", "IRRemoteCompare.gvi", new byte[] { 0x21 }, p_InfraredSensor_Port,
                new IParameterDefinition[] { p_InfraredSensor_Channel, p_InfraredSensor_CompareRemote_SetofremotebuttonIDs },
                new IParameterDefinition[] { p_InfraredSensor_Result, p_InfraredSensor_Button },
                new DiscreteMembershipCondition(dms_IRRemote),
                LoopVisitImpl, LoopOutVisitImpl
            ),
            m_LoopCondition_RotationSensor_CompareDegrees = new ConditionBlockModeDefinition("CompareDegrees", "RotationSensor", "RotationDegreesCompare.gvi", new byte[] { 0x7, 0x8 }, p_RotationSensor_MotorPort,
                new IParameterDefinition[] { p_RotationSensor_Comparison, p_RotationSensor_ThresholdDegreesCompareDegrees },
                new IParameterDefinition[] { p_RotationSensor_Result, p_RotationSensor_Degrees },
                new AbsoluteCondition(ams_MotorDegrees),
                LoopVisitImpl,
                LoopOutVisitImpl
            ),
            m_LoopCondition_RotationSensor_CompareRotation = new ConditionBlockModeDefinition("CompareRotation", "RotationSensor", "RotationRotationsCompare.gvi", new byte[] { 0x7, 0x8 }, p_RotationSensor_MotorPort,
                new IParameterDefinition[] { p_RotationSensor_Comparison, p_RotationSensor_ThresholdRotationsCompareRotation },
                new IParameterDefinition[] { p_RotationSensor_Result, p_RotationSensor_Rotations },
                new AbsoluteCondition(ams_MotorRotations),
                LoopVisitImpl,
                LoopOutVisitImpl
            ),
            m_LoopCondition_RotationSensor_CompareCurrentSpeed = new ConditionBlockModeDefinition("CompareCurrentSpeed", "RotationSensor", "MotorSpeedCompare.gvi", new byte[] { 0x7, 0x8 }, p_RotationSensor_MotorPort,
                new IParameterDefinition[] { p_RotationSensor_Comparison, p_RotationSensor_ThresholdSpeedCompareCurrentSpeed },
                new IParameterDefinition[] { p_RotationSensor_Result, p_RotationSensor_Speed },
                new AbsoluteCondition(ams_MotorSpeed),
                LoopVisitImpl,
                LoopOutVisitImpl
            ),
            m_LoopCondition_TouchSensor_Compare = new ConditionBlockModeDefinition("Compare", "TouchSensor", "TouchCompare.gvi", new byte[] { 0x10 }, p_TouchSensor_Port,
                new IParameterDefinition[] { p_TouchSensor_Compare_PressedReleasedorBumped },
                new IParameterDefinition[] { p_TouchSensor_Result, p_TouchSensor_Compare_Value },
                new DiscreteMembershipCondition(dms_Touch),
                LoopVisitImpl,
                LoopOutVisitImpl
            ),
            m_LoopCondition_UltrasonicSensor_CompareCentimeters = new ConditionBlockModeDefinition("CompareCentimeters", "UltrasonicSensor", "DistanceCMCompare.gvi", new byte[] { 0x1E }, p_UltrasonicSensor_Port,
                new IParameterDefinition[] { p_UltrasonicSensor_Comparison, p_UltrasonicSensor_ThresholdCompareCentimeters },
                new IParameterDefinition[] { p_UltrasonicSensor_Result, p_UltrasonicSensor_Distance },
                new AbsoluteCondition(ams_USDistanceCentimeters),
                LoopVisitImpl,
                LoopOutVisitImpl
            ),
            m_LoopCondition_UltrasonicSensor_CompareInches = new ConditionBlockModeDefinition("CompareInches", "UltrasonicSensor", "DistanceInchesCompare.gvi", new byte[] { 0x1E }, p_UltrasonicSensor_Port,
                new IParameterDefinition[] { p_UltrasonicSensor_Comparison, p_UltrasonicSensor_ThresholdCompareInches },
                new IParameterDefinition[] { p_UltrasonicSensor_Result, p_UltrasonicSensor_DistanceInches },
                new AbsoluteCondition(ams_USDistanceInches),
                LoopVisitImpl, LoopOutVisitImpl
            ),
            m_LoopCondition_UltrasonicSensor_ComparePresence = new ConditionBlockModeDefinition("ComparePresence", "UltrasonicSensor", "DistanceListenCompare.gvi", new byte[] { 0x1E }, p_UltrasonicSensor_Port,
                new IParameterDefinition[] { },
                new IParameterDefinition[] { p_UltrasonicSensor_Heard },
                new DiscreteMembershipCondition(dms_USPresence),
                LoopVisitImpl, LoopOutVisitImpl
            ),
            m_LoopCondition_LoopCondition_Unlimited = new ConditionBlockModeDefinition("Unlimited", "LoopCondition", "StopNever.gvi", null, null,
                new IParameterDefinition[] { },
                new IParameterDefinition[] { p_LoopCondition_Result },
                new NeverCondition(),
                LoopVisitImpl,
                LoopOutVisitImpl
            ),
            m_LoopCondition_LoopCondition_Count = new ConditionBlockModeDefinition("Count", "LoopCondition", "StopAfterNumberIterations.gvi", null, null, 
                new IParameterDefinition[] { p_LoopCondition_Count_IterationsToRun },
                new IParameterDefinition[] { p_LoopCondition_Result },
                new CountCondition(),
                LoopVisitImpl,
                LoopOutVisitImpl
            ),
            m_LoopCondition_LoopCondition_Time = new ConditionBlockModeDefinition("Time", "LoopCondition", "TimeCompareLoop.gvi", null, null,
                new IParameterDefinition[] { p_LoopCondition_Time_HowLong },
                new IParameterDefinition[] { p_LoopCondition_Result },
                new TimeRelativeCondition(),
                LoopVisitImpl,
                LoopOutVisitImpl
            );
        /// <summary>
        /// Switch Measure mode for brick buttons. A SelectorBlockModeDefinition takes the discrete
        /// source itself (dms_PressedBrickButton) instead of a condition, and dispatches through
        /// CaseSwitchVisitImpl and CaseSwitchOutVisitImpl rather than the IfSwitch pair the Compare
        /// modes use. Selectors and condition modes have different field types, so the switch modes
        /// are split into separate declarations that alternate between the two.
        /// </summary>
        public static readonly SelectorBlockModeDefinition
            m_SwitchTabbed_BrickButton_Measure = new SelectorBlockModeDefinition("Measure", "BrickButton", "ButtonValue.gvi", null, null,
                new IParameterDefinition[] { },
                new IParameterDefinition[] { p_BrickButton_Value },
                dms_PressedBrickButton,
                CaseSwitchVisitImpl,
                CaseSwitchOutVisitImpl
            );
        /// <summary>
        /// Switch Compare mode for brick buttons: a condition mode with the same inputs, outputs
        /// and DiscreteMembershipCondition as the Wait and Loop versions, but dispatched through
        /// IfSwitchVisitImpl and IfSwitchOutVisitImpl.
        /// </summary>
        public static readonly ConditionBlockModeDefinition
            m_SwitchTabbed_BrickButton_Compare = new ConditionBlockModeDefinition("Compare", "BrickButton", "ButtonCompare.gvi", null, null,
                new IParameterDefinition[] { p_BrickButton_Compare_Buttons, p_BrickButton_Compare_Action },
                new IParameterDefinition[] { p_BrickButton_Result, p_BrickButton_Value },
                new DiscreteMembershipCondition(dms_BrickButtonsCheck),
                IfSwitchVisitImpl,
                IfSwitchOutVisitImpl
            );
        /// <summary>
        /// Switch MeasureColor selector: no inputs, p_ColorSensor_Color as output and dms_Color as
        /// source. Its hardware byte 0x1D equals 29, the number hardwareTypes gives "ColorSensor".
        /// </summary>
        public static readonly SelectorBlockModeDefinition
            m_SwitchTabbed_ColorSensor_MeasureColor = new SelectorBlockModeDefinition("MeasureColor", "ColorSensor", "ColorValue.gvi", new byte[] { 0x1D }, p_ColorSensor_Port,
                new IParameterDefinition[] { },
                new IParameterDefinition[] { p_ColorSensor_Color },
                dms_Color,
                CaseSwitchVisitImpl,
                CaseSwitchOutVisitImpl
            );
        /// <summary>
        /// Colour and gyro compare modes for the Switch block, each using an AbsoluteCondition or a
        /// DiscreteMembershipCondition through the IfSwitch pair. The Switch has no Change modes,
        /// unlike Wait. The gyro entries carry 0x20, which equals the 32 listed for "Gyro" in
        /// hardwareTypes.
        /// </summary>
        public static readonly ConditionBlockModeDefinition
            m_SwitchTabbed_ColorSensor_CompareColor = new ConditionBlockModeDefinition("CompareColor", "ColorSensor", "ColorCompare.gvi", new byte[] { 0x1D }, p_ColorSensor_Port,
                new IParameterDefinition[] { p_ColorSensor_CompareColor_Setofcolors },
                new IParameterDefinition[] { p_ColorSensor_Result, p_ColorSensor_Color },
                new DiscreteMembershipCondition(dms_Color),
                IfSwitchVisitImpl,
                IfSwitchOutVisitImpl
            ),
            m_SwitchTabbed_ColorSensor_CompareReflectedLight = new ConditionBlockModeDefinition("CompareReflectedLight", "ColorSensor", "ColorReflectedIntensityCompare.gvi", new byte[] { 0x1D }, p_ColorSensor_Port,
                new IParameterDefinition[] { p_ColorSensor_Comparison, p_ColorSensor_Threshold },
                new IParameterDefinition[] { p_ColorSensor_Result, p_ColorSensor_Value },
                new AbsoluteCondition(ams_ReflectedLight),
                IfSwitchVisitImpl,
                IfSwitchOutVisitImpl
            ),
            m_SwitchTabbed_ColorSensor_CompareAmbientLight = new ConditionBlockModeDefinition("CompareAmbientLight", "ColorSensor", "ColorAmbientIntensityCompare.gvi", new byte[] { 0x1D }, p_ColorSensor_Port,
                new IParameterDefinition[] { p_ColorSensor_Comparison, p_ColorSensor_Threshold },
                new IParameterDefinition[] { p_ColorSensor_Result, p_ColorSensor_Value },
                new AbsoluteCondition(ams_AmbientLight),
                IfSwitchVisitImpl,
                IfSwitchOutVisitImpl
            ),
            m_SwitchTabbed_Gyro_CompareAngle = new ConditionBlockModeDefinition("CompareAngle", "Gyro", "GyroAngleCompare.gvi", new byte[] { 0x20 }, p_Gyro_Port,
                new IParameterDefinition[] { p_Gyro_Comparison, p_Gyro_Threshold },
                new IParameterDefinition[] { p_Gyro_Result, p_Gyro_Angle },
                new AbsoluteCondition(ams_GyroAngle),
                IfSwitchVisitImpl,
                IfSwitchOutVisitImpl
            ),
            m_SwitchTabbed_Gyro_CompareRate = new ConditionBlockModeDefinition("CompareRate", "Gyro", "GyroRateCompare.gvi", new byte[] { 0x20 }, p_Gyro_Port,
                new IParameterDefinition[] { p_Gyro_Comparison, p_Gyro_Threshold },
                new IParameterDefinition[] { p_Gyro_Result, p_Gyro_Rate },
                new AbsoluteCondition(ams_GyroRate),
                IfSwitchVisitImpl,
                IfSwitchOutVisitImpl
            );
        /// <summary>
        /// Switch MeasureBeaconRemote selector: Channel as input, Button as output, dms_IRRemote as
        /// source. Its byte 0x21 equals 33, the number for "InfraredSensor" in hardwareTypes.
        /// </summary>
        public static readonly SelectorBlockModeDefinition
            m_SwitchTabbed_InfraredSensor_MeasureBeaconRemote = new SelectorBlockModeDefinition("MeasureBeaconRemote", "InfraredSensor", "IRRemote.gvi", new byte[] { 0x21 }, p_InfraredSensor_Port,
                new IParameterDefinition[] { p_InfraredSensor_Channel }, 
                new IParameterDefinition[] { p_InfraredSensor_Button },
                dms_IRRemote,
                CaseSwitchVisitImpl,
                CaseSwitchOutVisitImpl
            );
        /// <summary>
        /// Remaining Switch compare modes: infrared, rotation, touch and ultrasonic. Rotation modes
        /// list both 0x7 and 0x8, the numbers of the two motor entries; touch uses 0x10 (16) and
        /// ultrasonic 0x1E (30). Every one dispatches through IfSwitchVisitImpl and
        /// IfSwitchOutVisitImpl.
        /// </summary>
        public static readonly ConditionBlockModeDefinition
            m_SwitchTabbed_InfraredSensor_CompareProximity = new ConditionBlockModeDefinition("CompareProximity", "InfraredSensor", "IRProximityCompare.gvi", new byte[] { 0x21 }, p_InfraredSensor_Port,
                new IParameterDefinition[] { p_InfraredSensor_Comparison, p_InfraredSensor_Threshold },
                new IParameterDefinition[] { p_InfraredSensor_Result, p_InfraredSensor_Proximity },
                new AbsoluteCondition(ams_IRProximity),
                IfSwitchVisitImpl,
                IfSwitchOutVisitImpl
            ),
            m_SwitchTabbed_InfraredSensor_CompareBeaconSeekerHeading = new ConditionBlockModeDefinition("CompareBeaconSeekerHeading", "InfraredSensor", "IRTrackerCompareHeading.gvi", new byte[] { 0x21 }, p_InfraredSensor_Port,
                new IParameterDefinition[] { p_InfraredSensor_Channel, p_InfraredSensor_Comparison, p_InfraredSensor_CompareBeaconSeekerHeading_HeadingThreshold },
                new IParameterDefinition[] { p_InfraredSensor_Result, p_InfraredSensor_Heading },
                new AbsoluteCondition(ams_IRBeaconHeading),
                IfSwitchVisitImpl,
                IfSwitchOutVisitImpl
            ),
            m_SwitchTabbed_InfraredSensor_CompareBeaconSeekerProximity = new ConditionBlockModeDefinition("CompareBeaconSeekerProximity", "InfraredSensor", "IRTrackerCompareProximity.gvi", new byte[] { 0x21 }, p_InfraredSensor_Port,
                new IParameterDefinition[] { p_InfraredSensor_Channel, p_InfraredSensor_Comparison, p_InfraredSensor_Threshold },
                new IParameterDefinition[] { p_InfraredSensor_Result, p_InfraredSensor_Proximity },
                new AbsoluteCondition(ams_IRBeaconProximity),
                IfSwitchVisitImpl,
                IfSwitchOutVisitImpl
            ),
            m_SwitchTabbed_InfraredSensor_CompareRemote = new ConditionBlockModeDefinition("CompareRemote", "InfraredSensor", "IRRemoteCompare.gvi", new byte[] { 0x21 }, p_InfraredSensor_Port,
                new IParameterDefinition[] { p_InfraredSensor_Channel, p_InfraredSensor_CompareRemote_SetofremotebuttonIDs },
                new IParameterDefinition[] { p_InfraredSensor_Result, p_InfraredSensor_Button },
                new DiscreteMembershipCondition(dms_IRRemote),
                IfSwitchVisitImpl,
                IfSwitchOutVisitImpl
            ),
            m_SwitchTabbed_RotationSensor_CompareDegrees = new ConditionBlockModeDefinition("CompareDegrees", "RotationSensor", "RotationDegreesCompare.gvi", new byte[] { 0x7, 0x8 }, p_RotationSensor_MotorPort,
                new IParameterDefinition[] { p_RotationSensor_Comparison, p_RotationSensor_ThresholdDegreesCompareDegrees },
                new IParameterDefinition[] { p_RotationSensor_Result, p_RotationSensor_Degrees }, 
                new AbsoluteCondition(ams_MotorDegrees),
                IfSwitchVisitImpl,
                IfSwitchOutVisitImpl
            ),
            m_SwitchTabbed_RotationSensor_CompareRotation = new ConditionBlockModeDefinition("CompareRotation", "RotationSensor", "RotationRotationsCompare.gvi", new byte[] { 0x7, 0x8 }, p_RotationSensor_MotorPort,
                new IParameterDefinition[] { p_RotationSensor_Comparison, p_RotationSensor_ThresholdRotationsCompareRotation },
                new IParameterDefinition[] { p_RotationSensor_Result, p_RotationSensor_Rotations },
                new AbsoluteCondition(ams_MotorRotations),
                IfSwitchVisitImpl,
                IfSwitchOutVisitImpl
            ),
            m_SwitchTabbed_RotationSensor_CompareCurrentSpeed = new ConditionBlockModeDefinition("CompareCurrentSpeed", "RotationSensor", "MotorSpeedCompare.gvi", new byte[] { 0x7, 0x8 }, p_RotationSensor_MotorPort,
                new IParameterDefinition[] { p_RotationSensor_Comparison, p_RotationSensor_ThresholdSpeedCompareCurrentSpeed },
                new IParameterDefinition[] { p_RotationSensor_Result, p_RotationSensor_Speed },
                new AbsoluteCondition(ams_MotorSpeed),
                IfSwitchVisitImpl,
                IfSwitchOutVisitImpl
            ),
            m_SwitchTabbed_TouchSensor_Compare = new ConditionBlockModeDefinition("Compare", "TouchSensor", "TouchCompare.gvi", new byte[] { 0x10 }, p_TouchSensor_Port, 
                new IParameterDefinition[] { p_TouchSensor_Compare_PressedReleasedorBumped },
                new IParameterDefinition[] { p_TouchSensor_Result, p_TouchSensor_Compare_Value },
                new DiscreteMembershipCondition(dms_Touch),
                IfSwitchVisitImpl,
                IfSwitchOutVisitImpl
            ),
            m_SwitchTabbed_UltrasonicSensor_CompareCentimeters = new ConditionBlockModeDefinition("CompareCentimeters", "UltrasonicSensor", "DistanceCMCompare.gvi", new byte[] { 0x1E }, p_UltrasonicSensor_Port,
                new IParameterDefinition[] { p_UltrasonicSensor_Comparison, p_UltrasonicSensor_ThresholdCompareCentimeters },
                new IParameterDefinition[] { p_UltrasonicSensor_Result, p_UltrasonicSensor_Distance },
                new AbsoluteCondition(ams_USDistanceCentimeters),
                IfSwitchVisitImpl,
                IfSwitchOutVisitImpl
            ),
            m_SwitchTabbed_UltrasonicSensor_CompareInches = new ConditionBlockModeDefinition("CompareInches", "UltrasonicSensor", "DistanceInchesCompare.gvi", new byte[] { 0x1E }, p_UltrasonicSensor_Port,
                new IParameterDefinition[] { p_UltrasonicSensor_Comparison, p_UltrasonicSensor_ThresholdCompareInches },
                new IParameterDefinition[] { p_UltrasonicSensor_Result, p_UltrasonicSensor_DistanceInches },
                new AbsoluteCondition(ams_USDistanceInches),
                IfSwitchVisitImpl,
                IfSwitchOutVisitImpl
            ),
            m_SwitchTabbed_UltrasonicSensor_ComparePresence = new ConditionBlockModeDefinition("ComparePresence", "UltrasonicSensor", "DistanceListenCompare.gvi", new byte[] { 0x1E }, p_UltrasonicSensor_Port,
                new IParameterDefinition[] { },
                new IParameterDefinition[] { p_UltrasonicSensor_Heard },
                new DiscreteMembershipCondition(dms_USPresence),
                IfSwitchVisitImpl,
                IfSwitchOutVisitImpl
            );

        /// <summary>
        /// Wait mode menu: one BLOCK submenu per hardware block, each holding a "Compare" and a
        /// "Change" CATEGORY submenu. Compare items use AbsoluteCondition or
        /// DiscreteMembershipCondition, Change items RelativeCondition or DiscreteChangeCondition.
        /// BlockModeSubMenu takes block name, category name and type; BLOCK entries fill only the
        /// first, CATEGORY entries only the second. The timer sits at the top level outside any
        /// submenu, and b_Wait uses this menu with m_Wait_Wait_Timer as its default.
        /// </summary>
        public static readonly Menu<IBlockModeDefinition, IBlockModeSubMenu> waitModes = new Menu<IBlockModeDefinition, IBlockModeSubMenu>(
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("BrickButton", string.Empty, SubMenuType.BLOCK),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Compare", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_BrickButton_Compare)
                ),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Change", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_BrickButton_ChangeBrickButton)
                )
            ),
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("ColorSensor", string.Empty, SubMenuType.BLOCK),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Compare", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_ColorSensor_CompareColor),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_ColorSensor_CompareReflectedLight),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_ColorSensor_CompareAmbientLight)
                ),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Change", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_ColorSensor_ChangeColor),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_ColorSensor_ChangeReflectedLight),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_ColorSensor_ChangeAmbientLight)
                )
            ),
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("Gyro", string.Empty, SubMenuType.BLOCK),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Compare", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_Gyro_CompareAngle),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_Gyro_CompareRate)
                ),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Change", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_Gyro_ChangeAngle),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_Gyro_ChangeRate)
                )
            ),
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("InfraredSensor", string.Empty, SubMenuType.BLOCK),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Compare", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_InfraredSensor_CompareProximity),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_InfraredSensor_CompareBeaconSeekerHeading),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_InfraredSensor_CompareBeaconSeekerProximity),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_InfraredSensor_CompareRemote)
                ),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Change", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_InfraredSensor_ChangeProximity),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_InfraredSensor_ChangeHeading),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_InfraredSensor_ChangeBeaconProximity),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_InfraredSensor_ChangeRemote)
                )
            ),
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("RotationSensor", string.Empty, SubMenuType.BLOCK),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Compare", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_RotationSensor_CompareDegrees),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_RotationSensor_CompareRotation),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_RotationSensor_CompareCurrentSpeed)
                ),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Change", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_RotationSensor_ChangeDegrees),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_RotationSensor_ChangeRotation),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_RotationSensor_ChangeSpeed)
                )
            ),
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("TouchSensor", string.Empty, SubMenuType.BLOCK),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Compare", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_TouchSensor_Compare)
                ),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Change", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_TouchSensor_ChangeState)
                )
            ),
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("UltrasonicSensor", string.Empty, SubMenuType.BLOCK),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Compare", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_UltrasonicSensor_CompareCentimeters),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_UltrasonicSensor_CompareInches),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_UltrasonicSensor_ComparePresence)
                ),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Change", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_UltrasonicSensor_ChangeDistanceCm),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_UltrasonicSensor_ChangeDistanceInch)
                )
            ),
            new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Wait_Wait_Timer)
        );
        /// <summary>
        /// Loop mode menu, flatter than the wait menu: each BLOCK submenu holds its compare items
        /// directly with no category layer and no change modes. Unlimited, Count and Time sit at
        /// the top level; Unlimited is b_Loop's default mode.
        /// </summary>
        public static readonly Menu<IBlockModeDefinition, IBlockModeSubMenu> loopModes = new Menu<IBlockModeDefinition, IBlockModeSubMenu>(
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("BrickButton", string.Empty, SubMenuType.BLOCK),
                new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_BrickButton_Compare)
            ),
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("ColorSensor", string.Empty, SubMenuType.BLOCK),
                new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_ColorSensor_CompareColor),
                new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_ColorSensor_CompareReflectedLight),
                new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_ColorSensor_CompareAmbientLight)
            ),
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("Gyro", string.Empty, SubMenuType.BLOCK),
                new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_Gyro_CompareAngle),
                new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_Gyro_CompareRate)
            ),
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("InfraredSensor", string.Empty, SubMenuType.BLOCK),
                new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_InfraredSensor_CompareProximity),
                new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_InfraredSensor_CompareBeaconSeekerHeading),
                new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_InfraredSensor_CompareBeaconSeekerProximity),
                new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_InfraredSensor_CompareRemote)
            ),
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("RotationSensor", string.Empty, SubMenuType.BLOCK),
                new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_RotationSensor_CompareDegrees),
                new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_RotationSensor_CompareRotation),
                new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_RotationSensor_CompareCurrentSpeed)
            ),
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("TouchSensor", string.Empty, SubMenuType.BLOCK),
                new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_TouchSensor_Compare)
            ),
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("UltrasonicSensor", string.Empty, SubMenuType.BLOCK),
                new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_UltrasonicSensor_CompareCentimeters),
                new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_UltrasonicSensor_CompareInches),
                new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_UltrasonicSensor_ComparePresence)
            ),
            new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_LoopCondition_Unlimited),
            new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_LoopCondition_Count),
            new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LoopCondition_LoopCondition_Time)
        );
        /// <summary>
        /// Switch mode menu: BLOCK submenus with "Measure" and "Compare" categories. Only
        /// BrickButton, ColorSensor and InfraredSensor have a Measure category, since only they
        /// have selector modes; unlike the other two menus it has no top-level items.
        /// </summary>
        public static readonly Menu<IBlockModeDefinition, IBlockModeSubMenu> switchModes = new Menu<IBlockModeDefinition, IBlockModeSubMenu>(
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("BrickButton", string.Empty, SubMenuType.BLOCK),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Measure", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_BrickButton_Measure)
                ),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Compare", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_BrickButton_Compare)
                )
            ),
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("ColorSensor", string.Empty, SubMenuType.BLOCK),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Measure", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_ColorSensor_MeasureColor)
                ),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Compare", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_ColorSensor_CompareColor),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_ColorSensor_CompareReflectedLight),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_ColorSensor_CompareAmbientLight)
                )
            ),
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("Gyro", string.Empty, SubMenuType.BLOCK),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Compare", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_Gyro_CompareAngle),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_Gyro_CompareRate)
                )
            ),
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("InfraredSensor", string.Empty, SubMenuType.BLOCK),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Measure", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_InfraredSensor_MeasureBeaconRemote)
                ),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Compare", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_InfraredSensor_CompareProximity),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_InfraredSensor_CompareBeaconSeekerHeading),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_InfraredSensor_CompareBeaconSeekerProximity),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_InfraredSensor_CompareRemote)
                )
            ),
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("RotationSensor", string.Empty, SubMenuType.BLOCK),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Compare", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_RotationSensor_CompareDegrees),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_RotationSensor_CompareRotation),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_RotationSensor_CompareCurrentSpeed)
                )
            ),
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("TouchSensor", string.Empty, SubMenuType.BLOCK),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Compare", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_TouchSensor_Compare)
                )
            ),
            new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("UltrasonicSensor", string.Empty, SubMenuType.BLOCK),
                new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu(string.Empty, "Compare", SubMenuType.CATEGORY),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_UltrasonicSensor_CompareCentimeters),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_UltrasonicSensor_CompareInches),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_SwitchTabbed_UltrasonicSensor_ComparePresence)
                )
            )
        );

        /// <summary>
        /// Each entry pairs a block name with a number and a flag. The mode definitions repeat
        /// these numbers as hex bytes: 8 is 0x8 for MediumMotor, 7 is 0x7 for Motor, 29 is 0x1D, 32
        /// is 0x20, 33 is 0x21, 16 is 0x10 and 30 is 0x1E for the sensors, so the two sets are kept
        /// in step by hand. The flag is true only for the two motor entries.
        /// </summary>
        public static readonly IHardwareDescriptor[] hardwareTypes = new IHardwareDescriptor[] {
            new HardwareDescriptor("MediumMotor", 8, true),
            new HardwareDescriptor("Motor", 7, true),
            new HardwareDescriptor("ColorSensor", 29, false),
            new HardwareDescriptor("Gyro", 32, false),
            new HardwareDescriptor("InfraredSensor", 33, false),
            new HardwareDescriptor("TouchSensor", 16, false),
            new HardwareDescriptor("UltrasonicSensor", 30, false),
        };

        /* BLOCK TYPES */

        public static readonly BlockModeDefinition m_Start = new BlockModeDefinition("Start", "StartBlock", "X3CustomDfirSimple_2A058539-ED76-4476-93FE-CCE8AA559C5A_StartBlock.gvi", null, null, new IParameterDefinition[] { }, new IParameterDefinition[] { },
            (IBlockModeVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Start(); },
            (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => { visitor.Visit_Start(); }
        );

        /// <summary>
        /// Start block: an AbstractBlockDefinition with a one-item menu holding m_Start, which is
        /// also its default. m_Start is declared above this field, so it is already initialised
        /// when this initialiser reads it.
        /// </summary>
        public static readonly AbstractBlockDefinition b_Start = new AbstractBlockDefinition("StartBlock", "PolyGroup_StartBlock",
            new Menu<IBlockModeDefinition, IBlockModeSubMenu>(new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Start)),
            m_Start
        );
        /// <summary>
        /// Wait block over waitModes with the timer as default mode; its lambda forwards to
        /// IConditionBlockVisitor.Visit_Wait with the caller's argument and returns whatever the
        /// visitor returns.
        /// </summary>
        public static readonly ConditionBlockDefinition b_Wait = new ConditionBlockDefinition("Wait", "PolyGroup_Wait", waitModes, m_Wait_Wait_Timer,
            (IConditionBlockVisitor visitor, object arg) => { return visitor.Visit_Wait(arg); }
        );
        /// <summary>
        /// Loop block, internally named "LoopCondition", over loopModes with Unlimited as default;
        /// its lambda returns the result of Visit_Loop.
        /// </summary>
        public static readonly ConditionBlockDefinition b_Loop = new ConditionBlockDefinition("LoopCondition", "PolyGroup_LoopCondition", loopModes, m_LoopCondition_LoopCondition_Unlimited,
            (IConditionBlockVisitor visitor, object arg) => { return visitor.Visit_Loop(arg); }
        );
        /// <summary>
        /// Switch block, named "SwitchTabbed", over switchModes. Its default is the TouchSensor
        /// Compare condition mode, not a selector; its lambda returns the result of Visit_Switch.
        /// </summary>
        public static readonly ConditionBlockDefinition b_Switch = new ConditionBlockDefinition("SwitchTabbed", "PolyGroup_SwitchTabbed", switchModes, m_SwitchTabbed_TouchSensor_Compare,
           (IConditionBlockVisitor visitor, object arg) => { return visitor.Visit_Switch(arg); }
        );
        /// <summary>
        /// The seven action blocks, each an ActionBlockDefinition with name, poly-group name, mode
        /// menu, default mode and a lambda forwarding to the visitor's block-specific method. Every
        /// default is one of its menu's items: Rotations for the three motor blocks, File for
        /// Display and Sound, On for LED. Display is the only one whose menu nests MODE_CATEGORY
        /// submenus, "Text" and "Shapes".
        /// </summary>
        public static readonly IBlockDefinition[] ACTION_BLOCK_TYPES = new IBlockDefinition[] {
            new ActionBlockDefinition(
                "MediumMotor",
                "PolyGroup_MediumMotor",
                new Menu<IBlockModeDefinition, IBlockModeSubMenu>(
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_MediumMotor_Stop),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_MediumMotor_Unlimited),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_MediumMotor_Time),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_MediumMotor_Degrees),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_MediumMotor_Rotations)
                ),
                m_MediumMotor_Rotations,
                (IActionBlockVisitor visitor, object arg) => { return visitor.Visit_MediumMotor(arg); }
            ),
            new ActionBlockDefinition(
                "Motor",
                "PolyGroup_Motor",
                new Menu<IBlockModeDefinition, IBlockModeSubMenu>(
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Motor_Stop),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Motor_Unlimited),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Motor_Time),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Motor_Degrees),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Motor_Rotations)
                ),
                m_Motor_Rotations,
                (IActionBlockVisitor visitor, object arg) => { return visitor.Visit_Motor(arg); }
            ),
            new ActionBlockDefinition(
                "Move",
                "PolyGroup_Move",
                new Menu<IBlockModeDefinition, IBlockModeSubMenu>(
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Move_Stop),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Move_Unlimited),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Move_Time),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Move_Degrees),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Move_Rotations)
                ),
                m_Move_Rotations,
                (IActionBlockVisitor visitor, object arg) => { return visitor.Visit_Move(arg); }
            ),
            new ActionBlockDefinition(
                "MoveTank",
                "PolyGroup_MoveTank",
                new Menu<IBlockModeDefinition, IBlockModeSubMenu>(
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_MoveTank_Stop),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_MoveTank_Unlimited),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_MoveTank_Time),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_MoveTank_Degrees),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_MoveTank_Rotations)
                ),
                m_MoveTank_Rotations,
                (IActionBlockVisitor visitor, object arg) => { return visitor.Visit_MoveTank(arg); }
            ),
            new ActionBlockDefinition(
                "Display",
                "PolyGroup_Display",
                new Menu<IBlockModeDefinition, IBlockModeSubMenu>(
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Display_File),
                    new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("Display", "Text", SubMenuType.MODE_CATEGORY),
                        new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Display_String),
                        new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Display_StringGrid)
                    ),
                    new SubMenu<IBlockModeDefinition, IBlockModeSubMenu>(new BlockModeSubMenu("Display", "Shapes", SubMenuType.MODE_CATEGORY),
                        new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Display_Line),
                        new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Display_Circle),
                        new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Display_Rectangle),
                        new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Display_Point)
                    ),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Display_Clear)
                ),
                m_Display_File,
                (IActionBlockVisitor visitor, object arg) => { return visitor.Visit_Display(arg); }
            ),
            new ActionBlockDefinition(
                "Sound",
                "PolyGroup_Sound",
                new Menu<IBlockModeDefinition, IBlockModeSubMenu>(
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Sound_Stop),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Sound_File),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Sound_Tone),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Sound_Note),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_Sound_Record)
                ),
                m_Sound_File,
                (IActionBlockVisitor visitor, object arg) => { return visitor.Visit_Sound(arg); }
            ),
            new ActionBlockDefinition(
                "LED",
                "PolyGroup_LED",
                new Menu<IBlockModeDefinition, IBlockModeSubMenu>(
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LED_Off),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LED_On),
                    new MenuItem<IBlockModeDefinition, IBlockModeSubMenu>(m_LED_Reset)
                ),
                m_LED_On,
                (IActionBlockVisitor visitor, object arg) => { return visitor.Visit_LED(arg); }
            ),
        };

        /// <summary>
        /// An empty array rather than null, so loops over the sensor block types run zero times
        /// without a null check.
        /// </summary>
        public static readonly IBlockDefinition[] SENSOR_BLOCK_TYPES = new IBlockDefinition[] {};

        /// <summary>
        /// The four flow blocks in the order Start, Wait, Loop, Switch. This array is declared
        /// after all four fields, so static initialisation has already filled them when it is
        /// built.
        /// </summary>
        public static readonly IBlockDefinition[] FLOW_BLOCK_TYPES = new IBlockDefinition[] {
            b_Start, 
            b_Wait, 
            b_Loop, 
            b_Switch,
        };
    }
}
