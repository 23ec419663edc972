/// <summary>
/// How closely the dynamic limits are watched. The values are passed to the native library as int and must match its numbering.
/// </summary>
public enum slsc_DynamicMonitoringLevel {
  Off = 0,
  Low = 1,
  High = 2
}
