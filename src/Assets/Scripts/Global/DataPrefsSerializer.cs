using UnityEngine;
using LitJSON;

public class DataPrefsSerializer
{

}
