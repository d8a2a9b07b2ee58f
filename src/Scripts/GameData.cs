/// <summary>
/// Serializable record of one level's results within a pack, holding two parallel sets of
/// statistics: the unprefixed fields and their H_-prefixed twins. The constructor copies each
/// argument into the field of the same name, in the same order, with no checks.
/// </summary>
[System.Serializable]
public class GameData
{
    public string Pack_Name;
    public int Stage_No;
    public int Level;
    public int Level_Star;
    public int Level_Total;
    public int Level_Pass;
    public int Level_Fail;
    public int Level_BestLife;
    public float Level_BestTime;
    /// <summary>
    /// Dates are kept as strings, so their format is whatever the caller stores.
    /// </summary>
    public string First_3StarDate;
    /// <summary>
    /// From here on, each H_ field mirrors the unprefixed field of the same name.
    /// </summary>
    public int H_Level_Star;
    public int H_Level_Total;
    public int H_Level_Pass;
    public int H_Level_Fail;
    public int H_Level_BestLife;
    public float H_Level_BestTime;
    public string H_First_3StarDate;

    public GameData(string _Pack_Name, int _Stage_No, int _Level, int _Level_Star, int _Level_Total, int _Level_Pass, int _Level_Fail, int _Level_BestLife, float _Level_BestTime, string _First_3StarDate, int _H_Level_Star, int _H_Level_Total, int _H_Level_Pass, int _H_Level_Fail, int _H_Level_BestLife, float _H_Level_BestTime, string _H_First_3StarDate)
    {
        Pack_Name = _Pack_Name;
        Stage_No = _Stage_No;
        Level = _Level;
        Level_Star = _Level_Star;
        Level_Total = _Level_Total;
        Level_Pass = _Level_Pass;
        Level_Fail = _Level_Fail;
        Level_BestLife = _Level_BestLife;
        Level_BestTime = _Level_BestTime;
        First_3StarDate = _First_3StarDate;
        H_Level_Star = _H_Level_Star;
        H_Level_Total = _H_Level_Total;
        H_Level_Pass = _H_Level_Pass;
        H_Level_Fail = _H_Level_Fail;
        H_Level_BestLife = _H_Level_BestLife;
        H_Level_BestTime = _H_Level_BestTime;
        H_First_3StarDate = _H_First_3StarDate;
    }
}
