namespace ZalleDor
{
    /// <summary>
    /// The DX cluster link and the DX spotting form that drives it.
    /// </summary>
    public class TelnetWorker
    {
        public bool TelnetEnabled()
        {
            return false;
        }

        public int TelnetDXDataSource()
        {
            return 0;
        }

        public bool TelnetKeepAliveEnabled()
        {
            return false;
        }

        public void IncrementKeepAliveCounter()
        {
        }

        public void StartDXSpottingFormInvisibly()
        {
        }

        public void ShowDXSpottingForm()
        {
        }

        public void OpenTelnet()
        {
        }

        public void CloseTelnet()
        {
        }
    }
}
