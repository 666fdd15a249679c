/// <summary>
/// Base for components that download one asset of type T from an asset bundle and pass it to a
/// subclass. Download starts DownloadAsset with retry on. A failed load, a missing bundle or a
/// bundle that is not a T starts one more attempt with retry off, and after that the coroutine
/// gives up without reporting anything. On success the asset goes to ProcessAsset, which derived
/// classes implement; nothing here sets url.
/// </summary>
public abstract class BaseProxy<T> : MonoBehaviourCustom where T : class
{
    protected string url;
    protected int version;
    protected string hash;

    public virtual System.Collections.IEnumerator Download()
    {
        yield return this.StartCoroutine( this.DownloadAsset( true ) );
    }

    protected virtual System.Collections.IEnumerator DownloadAsset( bool retry )
    {
        using ( var response = Singleton<NetworkManager>.Instance.LoadAssetBundle( this.url ) )
        {
            yield return response;

            // 処理終了まで待機
            while ( !response.IsDone )
            {
                yield return 0;
            }

            if ( response.Error != null || response.AssetBundle == null )
            {
                if ( retry )
                {
                    yield return this.StartCoroutine( this.DownloadAsset( false ) );
                }
                yield break;
            }

            T asset = response.AssetBundle as T;
            if ( asset == null )
            {
                if ( retry )
                {
                    yield return this.StartCoroutine( this.DownloadAsset( false ) );
                }
                yield break;
            }

            yield return this.StartCoroutine( this.ProcessAsset( asset ) );
        }
    }

    protected abstract System.Collections.IEnumerator ProcessAsset( T asset );
}
