/// <summary>
/// What the controller does when a job breaks the dynamic limits. The values are passed to the native library as int and must match its numbering.
/// </summary>
public enum slsc_DynamicViolationReaction {
  Ignore = 0,
  Warn = 1,
  Stop = 2
}
