/*
 * Contract for objects that expose a single parameterless UpdateMenu call.
 */
using UnityEngine;

public interface Menu {
    void UpdateMenu();
}
