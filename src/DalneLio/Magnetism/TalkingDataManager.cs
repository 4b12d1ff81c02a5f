/*
 * Declares an empty class with no fields or methods.
 */
using UnityEngine;
using DalneLio.Magnetism;


namespace DalneLio.Magnetism
{
    public class TalkingDataManager
    {
       
    }
}
