// Stands in for the Kidoz SDK's Kidoz class: the panel types and handle positions that the config names.
namespace KidozSDK {
  public partial class Kidoz {
    public enum PANEL_TYPE { PANEL_BOTTOM, PANEL_TOP, PANEL_LEFT, PANEL_RIGHT }
    public enum HANDLE_POSITION { START, CENTER, END }
  }
}
