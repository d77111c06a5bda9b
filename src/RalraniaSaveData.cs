using System;
using System.Collections.Generic;
using VelveZo.Save;
using VelveZo.Variables;
using VelveZo.Progression;

/// <summary>
/// One playthrough's state: story variables, progress, achievements, choices, the environment hint
/// and the scene's audio. The temp profile holds the chapter in progress in this form.
/// </summary>
[Serializable]
public class RalraniaSaveData : SaveData
{
    public List<GameVariableSaveBlob> variableBlobs = new List<GameVariableSaveBlob>();
    public List<ProgressMapSaveBlob> progressBlobs = new List<ProgressMapSaveBlob>();
    public RalraniaAchievementSaveBlob achievementsData = new RalraniaAchievementSaveBlob();
    public List<JalriRixChoiceRecordBlob> nsChoiceBlobs = new List<JalriRixChoiceRecordBlob>();
    public string environmentHint = string.Empty;
    public AudioSourceStates audioSourceStates = new AudioSourceStates();
}
