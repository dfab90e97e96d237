/// <summary>
/// The local axis a gauge needle turns around.
/// </summary>
public enum ConstraintAxis { AxisX, AxisY, AxisZ }
