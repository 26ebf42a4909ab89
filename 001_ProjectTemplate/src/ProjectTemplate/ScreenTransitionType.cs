namespace ProjectTemplate
{
    /// <summary>
    /// How a screen comes in over the previous one. Anything not listed below falls to the
    /// controllers' default branch, which is AppearOverPreviousScreen.
    /// </summary>
    public enum ScreenTransitionType
    {
        /// <summary>
        /// The new screen shows first, then the previous one hides.
        /// </summary>
        AppearOverPreviousScreen,
        /// <summary>
        /// The previous screen hides fully, then the new one shows.
        /// </summary>
        AppearByCrossFading,
        /// <summary>
        /// The previous screen hides while the new one shows.
        /// </summary>
        AppearBySimultaneousCrossFading,
        /// <summary>
        /// The new screen shows at once behind the previous one, which then fades out.
        /// </summary>
        AppearByFadingOutPreviousScreen
    }
}
