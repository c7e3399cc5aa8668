// Stand-in for the iTween tweening asset: MoveTo puts the object at its target at once.
using System;
using System.Collections;
using UnityEngine;

public class iTween
{
    /// <summary>
    /// A Hashtable of the given key/value pairs.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            hash[args[i]] = args[i + 1];
        return hash;
    }

    /// <summary>
    /// Moves the object to the given "x" and "y", keeping z.
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        target.transform.position = new Vector3(Convert.ToSingle(args["x"]), Convert.ToSingle(args["y"]), target.transform.position.z);
    }
}
