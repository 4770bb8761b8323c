using Belviro.Core;
using UnityEngine;

namespace Belviro {
  public class TexturesSDorDHTag : TagBase {
    private string m_displayString = string.Empty;

    private void Start() {
    }

    override protected string GetLabelText() {
      return m_displayString;
    }

  }
}
