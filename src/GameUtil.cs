/*
 * Static helpers that callers use without creating an instance. Most operate directly on Unity
 * scene objects, either on a single transform or by walking a whole child hierarchy.
 * TransformSetParent builds on ResetTransform, and the parameterless DestroyAllChildren forwards
 * to the indexed overload. The rest are independent conversions for numbers, time text, colours
 * and save paths.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameUtil
{
    public static void Swap<T>(ref T lhs, ref T rhs)
    {
        T temp;
        temp = lhs;
        lhs = rhs;
        rhs = temp;
    }

    /// <summary>
    /// Clamps in place. The lower bound is checked first, so if minValue exceeds maxValue, a value
    /// below minValue still ends at minValue.
    /// </summary>
    public static void FloatGuardRange(ref float adjValue, float minValue, float maxValue)
    {
        if( adjValue < minValue ) {
            adjValue = minValue;
        }
        else if ( adjValue > maxValue ) {
            adjValue = maxValue;
        } 
    }

    public static void IntGuardRange(ref int adjValue, int minValue, int maxValue)
    {
        if (adjValue < minValue)
        {
            adjValue = minValue;
        }
        else if (adjValue > maxValue)
        {
            adjValue = maxValue;
        }
    }

    /// <summary>
    /// Local values are reset, so the object matches its parent's position, rotation and scale.
    /// </summary>
    public static void ResetTransform(Transform tr)
    {
        tr.localScale = Vector3.one;
        tr.localRotation = Quaternion.identity;
        tr.localPosition = Vector3.zero;
    }

    public static void RandomInit()
    {
        System.DateTime baseDateTime = new System.DateTime(2010, 01, 01, 00, 00, 00, System.DateTimeKind.Utc);
        // The seed is the number of whole seconds elapsed since a fixed UTC reference time, so it
        // changes on every run.
        int deltaSec = (int)((System.DateTime.UtcNow - baseDateTime).TotalSeconds);
        Random.InitState(deltaSec);
    }

    public static void TransformSetParent(Transform parent, Transform child)
    {
        child.SetParent(parent);
        // The reset runs after reparenting, so the child sits exactly at the new parent's origin.
        ResetTransform(child);
    }

    public static string GetSaveFileNameWithPath(string saveFileName)
    {
        return Application.persistentDataPath + "/" + saveFileName;
    }

    public static string TimeToString(int nTime)
    {
        string strOutput = "__:__";

        // A time of zero or less keeps the placeholder text.
        if(nTime > 0)
        {
            int nMin = nTime / 60;
            int nSec = nTime % 60;
            // Minutes are capped at 99 to stay two digits. For example, 125 gives "02:05" and 6000
            // gives "99:00".
            nMin = System.Math.Min(nMin, 99);
            strOutput = string.Format("{0:00}:{1:00}", nMin, nSec);
            return strOutput;
        }

        return strOutput;
    }

    /// <summary>
    /// G holds two endpoints followed by two tangents. At t=0 the result is G[0], at t=1 it is
    /// G[1], and at t=0.5 the weights are 0.5, 0.5, 0.125 and -0.125.
    /// </summary>
    public static Vector2 HermiteSpline(Vector2[] G, float t)
    {
        Vector2 result = new Vector2();

        float t_2 = t * t;
        float t_3 = t_2 * t;

        for (int i = 0; i < 2; i++)
        {
            result[i] = (2.0f * t_3 - 3.0f * t_2 + 1.0f) * G[0][i] +
                        (-2.0f * t_3 + 3.0f * t_2) * G[1][i] +
                        (t_3 - 2.0f * t_2 + 1.0f * t) * G[2][i] +
                        (t_3 - t_2) * G[3][i];
        }

        return result;
    }

    public static void DestroyAllChildren(GameObject parentObject)
    {
        DestroyAllChildren(0, parentObject);
    }

    public static void DestroyAllChildren(int nStartIndex, GameObject parentObject)
    {
        // Destroy is deferred until the end of the frame, so childCount and the indices stay
        // stable during the loop.
        for (int i = nStartIndex; i < parentObject.transform.childCount; i++)
        {
            Transform childTransform = parentObject.transform.GetChild(i);
            GameObject.Destroy(childTransform.gameObject);
        }
    }

    public static void DestroyObject(GameObject rmObject)
    {
        GameObject.Destroy(rmObject);
        // Detaching stops the object counting as a child before the deferred destroy.
        rmObject.transform.SetParent(null);
    }

    public static Color GetColorByInt(uint nHexaColor)
    {
        // Bytes are read as RGBA from high to low, so 0xFF0000FF gives opaque red.
        return new Color((float)((nHexaColor & 0xff000000) >> 24)/255,
                         (float)((nHexaColor & 0x00ff0000) >> 16)/255,
                         (float)((nHexaColor & 0x0000ff00) >> 8)/255,
                         (float)((nHexaColor & 0x000000ff))/255);
    }

    public static void RecoverOriginColor(GameObject targetObject)
    {
        // Uses a depth-first walk with an explicit stack, covering the target and every
        // descendant.
        Stack<GameObject> objectStack = new Stack<GameObject>();
        objectStack.Push(targetObject);

        while(objectStack.Count > 0)
        {
            GameObject poppedObject = objectStack.Pop();
            ColorBackup colorBackup = poppedObject.GetComponent<ColorBackup>();

            if (colorBackup != null)
            {
                colorBackup.RecoverColor();
            }

            if(poppedObject.transform.childCount > 0)
            {
                for(int i = 0; i < poppedObject.transform.childCount; i++)
                {
                    objectStack.Push(poppedObject.transform.GetChild(i).gameObject);
                }
            }
        }
    }
    
}
