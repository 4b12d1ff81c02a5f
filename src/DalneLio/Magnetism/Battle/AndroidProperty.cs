namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// The built-in physics settings (no PhysicConfigData file ships). A hero is one unit across,
    /// so masses are per unit (ElementComponent multiplies them by scale, area or length). A magnet
    /// gives one impulse of its rate per frame (40 a second), so a blue rate r lifts a hero of mass
    /// m when 40 r > 9.81 m: 0.4 pulls a hero up at about 6 m/s2 and slides it along a floor against
    /// the 0.4 friction; red heroes use the 0.4 that BattleController sets for them.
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
