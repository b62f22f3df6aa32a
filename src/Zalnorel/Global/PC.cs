namespace Zalnorel.Global
{
    /// <summary>
    /// The scene's shared objects.
    /// </summary>
    public static class PC
    {
        public static LightConfiguration objLightConfiguration;
    }
}
