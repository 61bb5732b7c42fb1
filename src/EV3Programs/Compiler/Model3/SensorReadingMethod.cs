namespace EV3Programs.Compiler.Model3 {
	/// <summary>
	/// How a sensor is read: SI gives a float in the sensor's SI unit, PCT a percentage as INT8.
	/// </summary>
	public enum SensorReadingMethod {
		SI, PCT
	}
}
