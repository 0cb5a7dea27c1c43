/*
 * Names four test mode options, with Disabled as the default zero value.
 */
namespace DalsaBex.SocialReader
{
  public enum TestModeOptions
  {
    Disabled,
    Full,
    Limited,
    TrialExpired,
  }
}
