namespace DalneLio.Magnetism
{
    // Inspector names for the editor handles; each is cast to and from the battle enum beside it,
    // so the values match member by member.

    /// <summary>
    /// Same values as ComponentPhysicType.
    /// </summary>
    public enum EditorComponentPhysicType
    {
        无碰撞,
        静止或匀速运动物体,
        物理物体,
        重力物体
    }

    /// <summary>
    /// Same values as MovementType.
    /// </summary>
    public enum EditorMovementType
    {
        不运动,
        线性,
        绕圈
    }

    /// <summary>
    /// Same values as MovementLoopType.
    /// </summary>
    public enum EditorMovementLoopType
    {
        单次,
        重新开始,
        往返
    }

    /// <summary>
    /// Same values as EndPointColorType.
    /// </summary>
    public enum EditorEndPointColorType
    {
        蓝色终点,
        红色终点
    }
}
