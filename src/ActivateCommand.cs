/*
 * Turns the children of listed scene objects on or off as an undoable command, and reverses the
 * change on UnDo. Each entry names its target by reference or, when that is null, by name through
 * GameObject.Find. Before any children change, the target gets an OnActivateCommand message, and
 * an ActivateCommandReceiver is added if it has none. Clone puts a fresh copy under a shared
 * commandsRoot object and creates that root on first use.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateCommand : Command
{
    /// <summary>
    /// One target entry: obj wins over objectName, activate is the state Do applies, and
    /// recursively chooses between direct children only and every descendant.
    /// </summary>
    [System.Serializable]
    public class Activate
    {
        public string objectName;
        public GameObject obj;
        public bool activate;
        public bool recursively;
    }
    public List<Activate> activateList;

    public override void Do()
    {
        base.Do();
        for (int i = 0; i < activateList.Count; i++)
        {
            Activate act = activateList[i];

            GameObject obj = act.obj;
            if (obj == null)
            {
                obj = GameObject.Find(act.objectName);
            }
            // SendMessage requires a receiver by default, so the empty receiver component is added
            // when none exists.
            ActivateCommandReceiver receiver = obj.GetComponent<ActivateCommandReceiver>();
            if (receiver == null)
            {
                obj.AddComponent<ActivateCommandReceiver>();
            }

            obj.SendMessage("OnActivateCommand", act.activate);

            // Only the target's children change, never the target itself; with recursively off,
            // grandchildren keep their own state.
            if (act.recursively)
            {
                foreach (Transform trans in obj.transform)
                {
                    trans.gameObject.SetActiveRecursively(act.activate);
                }
            }
            else
            {
                foreach (Transform trans in obj.transform)
                {
                    trans.gameObject.active = act.activate;
                }
            }
        }
    }

    /// <summary>
    /// UnDo applies the opposite of activate rather than restoring earlier states, so an entry with
    /// activate true turns its children off on UnDo even if some were off before Do.
    /// </summary>
    public override void UnDo()
    {
        base.UnDo();

        for (int i = 0; i < activateList.Count; i++)
        {
            Activate act = activateList[i];
            GameObject obj = act.obj;
            if (obj == null)
            {
                obj = GameObject.Find(act.objectName);
            }
            ActivateCommandReceiver receiver = obj.GetComponent<ActivateCommandReceiver>();
            if (receiver == null)
            {
                obj.AddComponent<ActivateCommandReceiver>();
            }
            obj.SendMessage("OnActivateCommand", !act.activate);

            if (act.recursively)
            {
                foreach (Transform trans in obj.transform)
                {
                    trans.gameObject.SetActiveRecursively(!act.activate);
                }
            }
            else
            {
                foreach (Transform trans in obj.transform)
                {
                    trans.gameObject.active = !act.activate;
                }
            }
        }
    }

    public override Command Clone()
    {
        CommandsRoot comRoot = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
        if (comRoot == null)
        {
            GameObject comRootObj = new GameObject();
            comRootObj.name = "commandsRoot";
            comRoot = comRootObj.AddComponent<CommandsRoot>();
        }

        GameObject go = new GameObject();
        go.name = "commandClone";
        go.transform.parent = comRoot.transform;
        ActivateCommand c = go.AddComponent<ActivateCommand>();
        c.CloneBaseFrom(this);
        // The new list holds the same Activate instances, so editing an entry in the clone also
        // changes it in this command.
        c.activateList = new List<Activate>(this.activateList);
        return c;
    }
    private void OnPress(bool isPressed)
    {
        if (isPressed)
            this.Do();
    }

    private void OnActivateCommand(bool state)
    {
    }
}
