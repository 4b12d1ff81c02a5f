using UnityEngine;



namespace DalneLio.Magnetism
{
    /// <summary>

    ///  Facebook管理器,负责分享.

    /// </summary>

    public	class FaceBookManager : MonoBehaviour
	{
    }

}
