/*
 * At startup on Android, reads the OpenGL ES extension string and picks one texture compression
 * format from it, checking PVRTC first, then ATC, then 3DC, then S3TC/DXT. On other platforms, or
 * on a device listing none of these, the field keeps the enum's default value, DXT.
 * GetTextureCompression reports 3DC as DXT, so callers only ever see DXT, ATC or PVR. Instance
 * returns the last object that woke.
 */
using UnityEngine;

public class GLExtManager : MonoBehaviour
{
    private static GLExtManager g_instance = null;
    
    public enum eTexCompression
    {
        DXT = 0,
        ATC = 1,
        PVR = 2,
        ATI_3DC = 3,
    }

    private eTexCompression m_texCompression;
    private string m_extensions = null;

    void Awake()
    {
        if( JNIUtils.RunningOnAndroid() )
        {
            using( AndroidJavaClass jc = new AndroidJavaClass("android.opengl.GLES20"))
            {
		        // GLES20 exposes the GL_EXTENSIONS enum value as a static field, which is passed
		        // to glGetString to fetch the extension list.
		        System.Int32 GL_EXTENSIONS = jc.GetStatic<System.Int32>("GL_EXTENSIONS");
                m_extensions = jc.CallStatic<string>("glGetString", GL_EXTENSIONS );
                if(!System.String.IsNullOrEmpty(m_extensions))
                {
                    // The order of these checks sets priority: a device that lists both PVRTC and
                    // S3TC gets PVR.
                    if(m_extensions.Contains("GL_IMG_texture_compression_pvrtc"))
                    {
                        m_texCompression = eTexCompression.PVR;
                    }
                    else if(m_extensions.Contains("GL_AMD_compressed_ATC_texture")
                            || m_extensions.Contains("GL_ATI_texture_compression_atitc"))
                    {
                        m_texCompression = eTexCompression.ATC;
                    }
                    else if(m_extensions.Contains("GL_AMD_compressed_3DC_texture"))
                    {
                        m_texCompression = eTexCompression.ATI_3DC;
                    }
                    else if( m_extensions.Contains("GL_OES_texture_compression_S3TC") 
                        || m_extensions.Contains("GL_EXT_texture_compression_s3tc") 
                        || m_extensions.Contains("GL_EXT_texture_compression_dxt1")
                        || m_extensions.Contains("GL_EXT_texture_compression_dxt3")
                        || m_extensions.Contains("GL_EXT_texture_compression_dxt5"))
                    {
                        m_texCompression = eTexCompression.DXT;
                    }
                }
            }
        }

        if(!BuildSettings.IsRelease())
        {
            Debug.Log("Using Texture Compression: "+m_texCompression );
        }

        g_instance = this;
    }

    public eTexCompression GetTextureCompression()
    {
        if (m_texCompression == eTexCompression.ATI_3DC)
        {
            return eTexCompression.DXT;
        }
        else
        {
            return m_texCompression;
        }
    }

    public static GLExtManager Instance()
    {
        return g_instance;
    }
}
