namespace Obdatec
{
    /// <summary>
    /// Privacy helpers; gdpr imports it and calls nothing on it.
    /// </summary>
    public static class AppsPrivacyHelper
    {
    }
}
