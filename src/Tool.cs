/*
 * Lists the two tool modes: creating and destroying.
 */
using UnityEngine;
using UnityEngine.UI;

public enum Tool {
    CREATE,
    DESTROY
}
