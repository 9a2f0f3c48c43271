namespace Assets.Scripts.Obstacles
{
    /// <summary>
    /// Forwards to the EmitHelper passed to Provide. Calls made before EmitHelper.Awake throw.
    /// </summary>
    public class EmissionLocator
    {
        private static EmitHelper service;

        public static void Provide(EmitHelper providedService)
        {
            service = providedService;
        }

        public static EmitHelper.ParticlesWrapper GetParticles()
        {
            return service.GetParticles();
        }
    }
}
