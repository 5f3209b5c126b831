/*
 * Fills fields supplied by the caller with the first loaded object of each requested type found by
 * a scene search. The overloads take one to three references and run the generic lookup on each in
 * order.
 */
using UnityEngine;

public static class ReferenceManager
{
    public static void GetBehaviours<T>(ref T b1) where T : UnityEngine.Object
    {
        GetBehaviour(out b1);
    }

    public static void GetBehaviours<T, U>(ref T b1, ref U b2)
        where T: UnityEngine.Object
        where U: UnityEngine.Object
    {
        GetBehaviour(out b1);
        GetBehaviour(out b2);
    }

    public static void GetBehaviours<T, U, V>(ref T b1, ref U b2, ref V b3)
        where T : UnityEngine.Object
        where U : UnityEngine.Object
        where V : UnityEngine.Object
    {
        GetBehaviour(out b1);
        GetBehaviour(out b2);
        GetBehaviour(out b3);
    }

    static void GetBehaviour<T>(out T b)
        where T: UnityEngine.Object
    {
        // FindObjectOfType returns null when nothing matches, so the field is left null and
        // nothing is logged here.
        b = UnityEngine.Object.FindObjectOfType<T>();
    }

    static void GetBehaviour(ref Component b)
    {
        // The search type comes from the current value, so b must already be non-null.
        UnityEngine.Object obj = UnityEngine.Object.FindObjectOfType(b.GetType());
        if (obj == null)
        {
            Debug.LogErrorFormat("[ReferenceManager] Could not find object of type {0}", b.GetType());
            return;
        }

        b = obj as Component;
    }
}
