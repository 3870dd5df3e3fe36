/*
 * Holds one permission flag per multimedia device kind, each false until set, and maps a
 * MultimediaDeviceType to its flag through Authorized.
 */
namespace SOLTADEX {
  public class Authorization {
    private bool camera;
    private bool microphone;
    private bool remoteDesktop;
    private bool whiteBoard;
    public bool Camera { get => camera; set => camera = value; }
    public bool Microphone { get => microphone; set => microphone = value; }
    public bool RemoteDesktop { get => remoteDesktop; set => remoteDesktop = value; }
    public bool WhiteBoard { get => whiteBoard; set => whiteBoard = value; }
    /// <summary>
    /// Tests the known device kinds one at a time; Desktop is answered by the RemoteDesktop flag.
    /// </summary>
    public bool Authorized(MultimediaDeviceType deviceType) {
      bool a = deviceType == MultimediaDeviceType.Camera;
      if (a)
        return Camera;
      bool c = deviceType == MultimediaDeviceType.Microphone;
      if (c)
        return Microphone;
      bool d = deviceType == MultimediaDeviceType.Desktop;
      if (d)
        return RemoteDesktop;
      bool e = deviceType == MultimediaDeviceType.WhiteBoard;
      if (e)
        return WhiteBoard;
      // Any other device type is denied.
      return false;
    }
  }
}
