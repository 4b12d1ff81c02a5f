namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// The built-in physics settings (no PhysicConfigData file ships).
    /// </summary>
    public static class AndroidProperty
    {
        public static PhysicConfigData SetAndroidPhysicConfig(float fingerMagnetismRadius)
        {
            return new PhysicConfigData()
            {
                FingerMagnetismRadius = fingerMagnetismRadius,

                CubeHeroMass = 1f,
                CubeHeroFriction = 0.4f,
                BlueCubeMagnetismRate = 0.4f,
                RedCubeMagnetismRate = 0.4f,

                CircleHeroMass = 1f,
                CircleHeroFriction = 0.4f,
                BlueCircleMagnetismRate = 0.4f,
                RedCircleMagnetismRate = 0.4f,

                BlockMass = 1f,
                BlockFriction = 0.4f,

                IronBarMass = 1f,
                IronBarFriction = 0.4f,
                IronMagnetismRate = 0.4f,

                TrapMass = 1f,
                TrapFriction = 0.4f,

                EndStoneMass = 1f,
                EndStoneFriction = 0.4f
            };
        }
    }
}
