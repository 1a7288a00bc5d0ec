/*
 * Hides its own object on enable whenever undo is currently free.
 */
using UnityEngine;
using Core.Utils;

public class UndoVideoIcon : BaseBehaviour {

  protected override void OnEnable() {
    base.OnEnable();
      gameObject.SetActive(!GameSettingsUtils.ShouldGiveFreeUndo());
  }
}
