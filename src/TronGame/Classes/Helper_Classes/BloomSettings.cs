namespace TronGame.Classes.Helper_Classes
{
    /// <summary>
    /// How the glow pass is blurred and combined with the scene.
    /// </summary>
    class BloomSettings
    {
        /** Spread of the Gaussian blur; it must be above zero */
        public readonly float BlurAmount;

        /** How strongly the blurred glow and the plain scene are added together */
        public readonly float BloomIntensity;
        public readonly float BaseIntensity;

        /** 0 turns the image grey, 1 leaves its colours, above 1 strengthens them */
        public readonly float BloomSaturation;
        public readonly float BaseSaturation;

        /// <summary>
        /// Basic_GameState takes slot 6, a soft glow over the full-strength scene; the slots
        /// before it hold no preset.
        /// </summary>
        public static BloomSettings[] PresetSettings =
        {
            null, null, null, null, null, null,
            new BloomSettings(2.0f, 1.25f, 1.0f, 1.0f, 1.0f),
        };

        public BloomSettings(float blurAmount, float bloomIntensity, float baseIntensity, float bloomSaturation, float baseSaturation)
        {
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;
        }
    }
}
