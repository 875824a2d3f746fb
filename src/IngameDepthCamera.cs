/*
 * Before each render of its own camera, renders depthCamera with renderDepthShader, substituted by
 * matching RenderType tag.
 */
using UnityEngine;

public class IngameDepthCamera : MonoBehaviour
{
  [SerializeField]
  private Camera depthCamera = null;

  [SerializeField]
  private Shader renderDepthShader = null;

  void OnPreRender() 
  {
    depthCamera.RenderWithShader(renderDepthShader, "RenderType");
  }
}
