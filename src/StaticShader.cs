/*
 * Looks up three shaders by name on first access and caches them in static fields, so later reads
 * skip Shader.Find.
 */
using UnityEngine;

/// <summary>
/// 使用Shader的管理
/// </summary>
public class StaticShader{
    private static Shader _shaderDissolve;
    private static Shader _shaderSpineTint;
    private static Shader _shaderUnit3D;

    public static Shader DissolveShader {
        get {
            // Shader.Find returns null when no loaded shader has that name, so the cache stays
            // null and the lookup repeats on every access.
            if (_shaderDissolve == null) {
                _shaderDissolve = Shader.Find("Shader Forge/rongjie_3d");
            }
            return _shaderDissolve;
        }
    }

    public static Shader SpineTintShader
    {
        get
        {
            if (_shaderSpineTint == null)
            {
                _shaderSpineTint = Shader.Find("Spine/Skeleton Tint");
            }
            return _shaderSpineTint;
        }
    }

    public static Shader SpineUnit3D {
        get {
            if (_shaderUnit3D == null) {
                _shaderUnit3D = Shader.Find("Custom3d/CustomUnit3D");
            }
            return _shaderUnit3D;
        }
    }
}
