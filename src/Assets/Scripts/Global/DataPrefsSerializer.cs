/*
 * Declares a class with no members, so it holds no state and has no behaviour.
 */
using UnityEngine;
using LitJson;

public class DataPrefsSerializer
{

}
