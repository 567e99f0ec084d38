/*
 * Keeps AI debug text in memory: a shared rolling log, a rolling log per cyclist id and the last
 * neural input/output pair per cyclist. AddMessage writes each line to both the shared and the
 * per-cyclist log, then tells the registered window to refresh. The window reads the logs back
 * through the getters, where id 0 means the shared log. Window must be set before AddMessage is
 * called, because AddMessage uses it unconditionally.
 */
using System.Collections.Generic;

public class AIDebugManager : Singleton<AIDebugManager>
{
    /// <summary>
    /// Cap on each log. Once a log holds this many lines, the oldest is removed before appending,
    /// so no log exceeds 18 entries.
    /// </summary>
    public const int MAX_MSGS = 18;

	public List<string> Messages;
    public Dictionary<int, List<string>> CyclistMessages;
    public Dictionary<int, List<string>> CyclistLastNeuralInfo;

    public AIDebugWindow Window;



    protected AIDebugManager()
    {
        Reset();
    }

    /// <summary>
    /// Replaces all three collections with new empty ones rather than clearing them, so lists
    /// handed out earlier keep their old contents.
    /// </summary>
    public void Reset()
    {
        Messages = new List<string>();
        CyclistMessages = new Dictionary<int, List<string>>();
        CyclistLastNeuralInfo = new Dictionary<int, List<string>>();
    }

    /// <summary>
    /// Overwrites any earlier pair, so only the latest input (index 0) and output (index 1) are
    /// kept per cyclist.
    /// </summary>
    public void AddNeuralInfo(int cyclistId, string input, string output)
    {
        List<string> storedMessages = new List<string>();
        storedMessages.Add(input);
        storedMessages.Add(output);

        CyclistLastNeuralInfo[cyclistId] = storedMessages;
    }

    public void AddMessage(int cyclistId, string msg)
    {
        // Find yields null when no cyclist has this id, so the id must belong to a current
        // cyclist.
        string name = GameplayController.Instance.Cyclists.Find(c => c.AssignedId == cyclistId).data.StaticData.FullName;

        //add to generic troubleshooting
        AddMessage("[" + string.Format("{0:000}", cyclistId) + "]" + "[" + name + "] " + msg, Messages);

        //add to cyclist troubleshooting
        List<string> list = CyclistMessages.ContainsKey(cyclistId) ? CyclistMessages[cyclistId] : null;
        if (list == null)
        {
            list = new List<string>();
            CyclistMessages.Add(cyclistId, list);
        }
        
        // The same formatted line, e.g. "[007][<name>] msg" for id 7, goes into the cyclist's own
        // log.
        AddMessage("[" + string.Format("{0:000}", cyclistId) + "]" + "[" + name + "] " + msg, list);


        Window.UpdateForCyclist(cyclistId);
    }

    /// <summary>
    /// Ids above 0 that belong to the player return a fixed notice instead of logs, and id 0
    /// returns the shared log. Lines are joined with newlines, with none before the first.
    /// </summary>
    public string GetLogsForCyclist(int cyclistId)
    {
        if (cyclistId > 0)
        {
            Cyclist c = GameplayController.Instance.GetCyclistById(cyclistId);
            if (c is CyclistPlayer)
                return "Cyclist is not an NPC";
        }

        List<string> cyclistMessages = GetMessages(cyclistId);
        string output = string.Empty;
        // This turns true after the first message has been appended, so a newline precedes every
        // later message.
        bool firstLine = false;
        foreach (string msg in cyclistMessages)
        {
            if (firstLine)
                output += "\n";
            else
                firstLine = true;
            output += msg;
        }

        return output;
    }

    /// <summary>
    /// Returns the stored two-element list itself, or null if nothing was recorded for this id.
    /// </summary>
    public List<string> GetNeuralLogsForCyclist(int cyclistId)
    {
        if(CyclistLastNeuralInfo.ContainsKey(cyclistId))
            return CyclistLastNeuralInfo[cyclistId];

        return null;
    }

    #region private methods

    private void AddMessage(string msg, List<string> list)
    {
        if (list.Count >= MAX_MSGS)
        {
            list.RemoveAt(0);
        }
        list.Add(msg);
    }

    /// <summary>
    /// Id 0 selects the shared log. Any other id gets its own list, created and registered on first
    /// request so that later AddMessage calls append to the same list.
    /// </summary>
    private List<string> GetMessages(int cyclistId)
    {
        if (cyclistId == 0)
        {
            return Messages;
        }

        List<string> list = CyclistMessages.ContainsKey(cyclistId) ? CyclistMessages[cyclistId] : null;
        if (list == null)
        {
            list = new List<string>();
            CyclistMessages.Add(cyclistId, list);
        }
        return list;
    }

    #endregion
}
