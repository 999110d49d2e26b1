using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using com.sybevo.protocol;
using Sybevo.EVLADEX.Jci;
using Sybevo.EVLADEX.Burro;
using Microsoft.WindowsMobile.Samples.Location;

namespace Sybevo.EVLADEX.GenericReader
{
    /* this is the main class for the GenericReader application
     * it handles JCI messages and manages the current session/application of JCI
     * it maintains information about the current application state (such as which
     * page the user is currently viewing)
     */
    public class GenericReader : MIDlet, JCINotification, JCIDialogNotification
    {
        private const String REQUEST_SETUP = "setup2";
        // the key layout of a style sheet that types with two taps
        private const String TWO_TAP = " 0|erER1|tyTY2|uiUI3|dfDF4|ghGH5|jkJK6|cvCV7|bnBN8|mM9|*|#|qwQW!|opOP.|asAS?|lL,|zxZX@";
        private const String PROTOCOL_VERSION = "2.2.6";
        private const sbyte SUCCESS = 0;
        private const sbyte OUT_OF_MEMORY = 2;
        private const sbyte OTHER_EX = 1;
        private const int JCI_TIMEOUT = 1000 * 70;
        // JCI hands on raw frame types: NOTIFY_AUTHENTICATED once the session is up, the server's
        // worker messages, and its critical and HTTP errors.
        private const int JCI_MSG_SESSION_CONNECTED = JCI.MSG_TYPE_USR_NOTIFY_AUTHENTICATED;
        private const int JCI_MSG_RECEIVE_DATA = JCI.MSG_TYPE_GME_NOTIFY_WKR_MESSAGE;
        private const int JCI_MSG_SESSION_FAILED = JCI.MSG_TYPE_CLT_NOTIFY_CRITICAL_ERROR;
        private const int JCI_MSG_SESSION_FAILED_UNSPECIFIED = JCI.MSG_TYPE_CLT_HTML_ERROR;
        public GenericReaderCanvas canvas;
        private JCI _jci;
        private ArrayList messageQueue;
        private ArrayList inMemoryCache;
        private int memCacheSize, currMemCacheSize;
        private String appVersion;
        Request curRequest;
        public ImageMapComp _imageMapCallback;
        SoundComp sound;
        private bool busy;
        public bool hasVideo;
        private bool expectLoading;
        private bool expectRefresh;
        private Request prefetching;
        private Hashtable prefetchedPages;
        private FileCache fileCache;
        private String _originalProductId;
        public bool _isPaused;
        private bool _isRestarting;
        private sbyte _errorCount;

        private bool CALL_PAUSE = true;
        private String _resetJci;

        public GenericReaderCanvas getCanvas()
        {
            return canvas;
        }
        public void Dispose()
        {
            if (_jci != null)
            {
                _jci.Dispose();
            }
            if(_gps != null){
                _gps.Close();
                _gps = null;
            }
        }
        public bool isJciConnected()
        {
            return _jci.isConnected();
        }
        private object aLock = new object();


        public GenericReader(GenericReaderCanvas canvas)
        {
            firstPage = true;
            this.canvas = canvas;
            messageQueue = new ArrayList();
            inMemoryCache = new ArrayList();
            currMemCacheSize = 0;
            prefetchedPages = new Hashtable();
            _errorCount = 0;
            busy = false;
            String shouldSupportGPS = getAppProperty("Support-GPS");
            if(shouldSupportGPS == null || !shouldSupportGPS.Equals("true"))
                supportGPS = false;
            else
                supportGPS = true;

            String jciTimeout = getAppProperty("JCI-TIMEOUT");
            _jciTimeout = (jciTimeout == null)?-1:Convert.ToInt32(jciTimeout);

            _forcePopupError = false;
        }

        public override void startApp()
        {
            if (_resetJci != null)
            {
                setup();
                _resetJci = null;
            }
            else if (_isPaused)
            {
                resume();
            }
        }

        public override void destroyApp(bool unconditional)
        {
        }


        /* this is the main method that receives (and handles) messages from the daver
         * it should be able to handle any possible JCIWrapper or Protocol message
         */
        public void processCommand(int type, DataInputStream data)
        {
            _errorCount = 0;
            IncomingMessage m;
            try
            {
                switch (type)
                {
                    case JCI_MSG_SESSION_CONNECTED:
                        if (!_isPaused)
                            sendAppSelect();
                        else
                        {
                            busy = false;
                            canvas.resume();
                            startPrefetch();
                        }
                        resumeThread(1);
                        break;
                    case JCI_MSG_RECEIVE_DATA:
                        m = IncomingMessageFactory.parseMessage(data);
                        switch (m.getMessageType())
                        {
                            case MsgProtocol.MESSAGE_TYPE_RESPONSE_SETUP:
                                IncomingMsgResponseSetup msgSetup = (IncomingMsgResponseSetup)m;
                                if (curRequest == null)
                                    curRequest = new Request(msgSetup.getPageid(), msgSetup.getContentid(), msgSetup.getPageparams(), 0);
                                appVersion = msgSetup.getAppversion();
                                if (fileCache == null)
                                {
                                    fileCache = new FileCache(_jci.getProduct(), appVersion);
                                }
                                canvas.setTransition(msgSetup.getTransition());
                                canvas.setSpecialVideoPaint(msgSetup.getSpecialvideopaint());
                                memCacheSize = msgSetup.getMemcachesize();
                                if (msgSetup.getNeedhandsetdata())
                                    sendHandsetInfo();
                                getStartupInfo(msgSetup.getLitefont(), msgSetup.getAnimloading());
                                break;
                            case MsgProtocol.MESSAGE_TYPE_RESPONSE_MCSS:
                                IncomingMsgResponseMCSS mcssMsg = (IncomingMsgResponseMCSS)m;
                                store(mcssMsg.getBuffer(), FileCache.CSS);
                                MCSS.parseMCSS(mcssMsg);
                                String compressedThreeTap = mcssMsg.getThreetap();
                                if (compressedThreeTap.Equals(TWO_TAP))
                                    MemoryThreeTap.parseTwoTap(compressedThreeTap);
                                else
                                    MemoryThreeTap.parseThreeTap(compressedThreeTap);
                                if (expectLoading)
                                    break;

                                resumeThread(2);

                                getPage(curRequest, false);
                                break;
                            case MsgProtocol.MESSAGE_TYPE_RESPONSE_LOADING:
                                IncomingMsgResponseLoading loadingMsg = (IncomingMsgResponseLoading)m;
                                store(loadingMsg.getBuffer(), FileCache.LOADING);
                                canvas.parseLoading(loadingMsg);
                                resumeThread(2);
                                getPage(curRequest, false);
                                break;
                            case MsgProtocol.MESSAGE_TYPE_EVENT_CLEANUP:
                                IncomingMsgEventCleanup cleanupMsg = (IncomingMsgEventCleanup)m;

                                int what = cleanupMsg.getWhat();
                                int extra = cleanupMsg.getExtra();
                                switch (what)
                                {
                                    case -3:
                                    case -2:
                                        break;
                                    case MsgProtocol.CLEANUP_GLOBAL:
                                        switch (extra) { 
                                            case MsgProtocol.CLEARBACK_ONLY:
                                                canvas.clearBack();
                                                break;
                                            case MsgProtocol.CLEARBACK_AND_1:
                                                canvas.clearBack(curRequest);
                                                break;
                                            default:
                                                canvas.clearBack(extra);
                                                break;
                                        }
                                        break;
                                    default:
                                        MemoryThreeTap.clearMemory(what);
                                        break;
                                }
                                break;
                            case MsgProtocol.MESSAGE_TYPE_EVENT_REDIRECT:
                                busy = false;
                                IncomingMsgEventRedirect redirect = (IncomingMsgEventRedirect)m;

                                int pageId = redirect.getPageid();
                                if (pageId == 0)
                                {
                                    // the page comes back as a refresh, which does not end the
                                    // loading the followed link began
                                    canvas.hideLoading();
                                    curRequest = canvas.popBack();
                                    refreshPage();
                                    expectRefresh = true;
                                    break;
                                }

                                Request newRequest = new Request(pageId, redirect.getContentid(), redirect.getParams(), redirect.getExtra());
                                getPage(newRequest, false);
                                break;
                            case MsgProtocol.MESSAGE_TYPE_EVENT_REFRESH:
                                if (canvas.showing == null)
                                    break;
                                IncomingMsgEventRefresh refreshMsg = (IncomingMsgEventRefresh)m;

                                int uniqId = refreshMsg.getUniqid();
                                int[] ids = refreshMsg.getId();

                                for (int x = 0; x < ids.Length; x++)
                                {
                                    if (uniqId == -1 || (uniqId != 0 && canvas.showing.uniqId == uniqId || canvas.showing.id == ids[x]))
                                    {
                                        refreshPage();
                                        expectRefresh = true;
                                        break;
                                    }
                                }
                                break;
                            case MsgProtocol.MESSAGE_TYPE_PAGE:
                                canvas.removeWebViewComponent();
                                IncomingMsgPage pageMsg = (IncomingMsgPage)m;

                                // get existing comp data from current page
                                Hashtable prevData = (expectRefresh && canvas.showing != null) ? canvas.showing.getCompData() : null;
                                ArrayList newimages = new ArrayList();

                                Page newPage = new Page(canvas, pageMsg);
                                bool hasSound = false;
                                hasVideo = false;
                                bool oldHasCamera = hasCamera;
                                hasCamera = false;
                                int idx = 0;
                                for (int x = 0; x < newPage.size(); x++)
                                {
                                    IncomingMsgComponent imc = pageMsg.getComponents()[x];                                

                                    // parse loaded data into saved components
                                    Component loadedComp = null;
                                    if (imc.getCamera() != null)
                                    {
                                        hasCamera = true;
                                        if (oldHasCamera)
                                            loadedComp = new DummyClass();
                                        else
                                            loadedComp = Component.parseComponent(imc);
                                    }
                                    else
                                        loadedComp = Component.parseComponent(imc);


                                    // images only need to be cached if a new image is needed
                                    if (loadedComp is ContentPanel)
                                    {
                                        IncomingMsgContentPanel panel = imc.getPanel();
                                        if (firstPage && loadedComp.getWidth() != canvas.pp_canvas_width)
                                        {
                                            busy = false;
                                            sendSizeChanged(true);
                                            return;
                                        }
                                        firstPage = false;
                                        if (panel.getScrollable())
                                        {
                                            short total = panel.getScrolltotalcomps();
                                            newPage.setScroll(loadedComp.getWidth(), panel.getScrollviewheight(), idx, idx+total );
                                        }

                                        if (((ContentPanel)loadedComp).hasImage())
                                            newimages.Add(loadedComp);
                                    }
                                    else if (loadedComp is ImageMapComp)
                                        ((ImageMapComp)loadedComp).cacheImages(newimages);
                                    else if (loadedComp is CanvasComp)
                                    {
                                        CanvasComp cnComp = (CanvasComp)loadedComp;
                                        if (cnComp.hasImage())
                                        {
                                            newimages.Add(cnComp);
                                        }
                                        cnComp.cacheImages(newimages);
                                    }
                                    else if(loadedComp is Image2Pass)
                                        newimages.Add(loadedComp);
                                    else if (loadedComp is SoundComp)
                                    {
                                        hasSound = true;
                                        if (sound != null && sound.getId() == loadedComp.getId())
                                            ((SoundComp)loadedComp).swapWith(sound);
                                        sound = (SoundComp)loadedComp;
                                    }
                                    else if (loadedComp is VideoComp)
                                        hasVideo = true;

                                    // if an old component with the same ID was found, use the old data
                                    if (expectRefresh && prevData != null)
                                    {
                                        Object oldData = prevData[loadedComp.getId()];
                                        prevData.Remove(loadedComp.getId());
                                        if (oldData != null)
                                            loadedComp.setCompData(oldData);
                                    }
                                    newPage.addComponent(loadedComp, idx);
                                    idx++;
                                }
                                if (!hasSound)
                                    sound = null;

                                if (newPage.getFooter() != null)
                                    newPage.getFooter().cacheImages(newimages);

                                if (expectRefresh && canvas.showing != null)
                                {
                                    newPage.linkSetup(canvas.showing.getLinkIdx(), canvas.showing.getScroll());
                                    newPage.showCurrentSelection();
                                    newPage.footerSetup(canvas.showing.getFooter());

                                }
                                else
                                    newPage.linkSetup(pageMsg.getDefaultlink(), -1);
                                if(curRequest != null)
                                    newPage.setTransition( curRequest.getTransition() );

                                // send images requested to the server
                                bool waitingForSecondPass = secondPass(newimages, newPage.id);
                                busy = false;
                                if (prefetching != null)
                                {
                                    storePrefetch(newPage);
                                    sendQueueMessage();
                                    break;
                                }
                                canvas.firstPassComplete(newPage);
                                if (!waitingForSecondPass || newPage.showASAP())
                                {
                                    canvas.showPage(expectRefresh);

                                    expectRefresh = false;
                                }
                                sendQueueMessage();
                                break;
                            case MsgProtocol.MESSAGE_TYPE_RESPONSE_SOUND:
                                IncomingMsgResponseSound soundMsg = (IncomingMsgResponseSound)m;
                                sound.loadSound(soundMsg);
                                canvas.showPage(expectRefresh);
                                expectRefresh = false;
                                break;
                            case MsgProtocol.MESSAGE_TYPE_EVENT_SOUND:
                                IncomingMsgEventSound soundEventMsg = (IncomingMsgEventSound)m;
                                if (sound != null)
                                {
                                    switch (soundEventMsg.getEvent())
                                    {
                                        case MsgProtocol.SOUND_RESUME:
                                            break;
                                        case MsgProtocol.SOUND_SHUTDOWN:
                                            sound.shutDown();
                                            break;
                                        case MsgProtocol.SOUND_PLAY:
                                            sound.play();
                                            break;
                                    }
                                }
                                break;
                            case MsgProtocol.MESSAGE_TYPE_EVENT_VIBRATE:
                                IncomingMsgEventVibrate vMsg = (IncomingMsgEventVibrate)m;
                                LED led = new LED();
                                led.Vibrate((vMsg.getDuration() * 1000));
                                break;
                            case MsgProtocol.MESSAGE_TYPE_EVENT_LOCATION:
                                IncomingMsgEventLocation msg = (IncomingMsgEventLocation)m;
                                sbyte behavior = msg.getBehavior();

                                // loading shows until locationCallBack has sent the answer
                                if (behavior < 0)
                                {
                                    canvas.showLoading();
                                    busy = true;
                                }
                                if (supportGPS)
                                {
                                    if (_gps != null && _gps.Opened)
                                    {
                                        _gps.Close();
                                        _gps = null;
                                    }
                                    _gps = new Gps(this);
                                }
                                else
                                {
                                    OutgoingMsgLocation loc = OutgoingMessageFactory.mk_Location();
                                    loc.setMessage("Location Not Supported");
                                    locationCallBack(loc);
                                }
                                break;
                            case MsgProtocol.MESSAGE_TYPE_EVENT_ADDRESSBOOK:
                                IncomingMsgEventAddressBook abMsg = (IncomingMsgEventAddressBook)m;
                                sendAddressBook(abMsg.getNum(), abMsg.getPhrase());
                                break;
                            case MsgProtocol.MESSAGE_TYPE_RESPONSE_IMAGE:
                                IncomingMsgResponseImage irMsg = (IncomingMsgResponseImage)m;

                                int imageid = irMsg.getImageid();
                                int width = irMsg.getParam1();
                                int height = irMsg.getParam2();
                                int mainArraySize = (irMsg.getImagedata() != null ? irMsg.getImagedata().Length : 0);
                                int selArraySize = (irMsg.getSelectimagedata() != null ? irMsg.getSelectimagedata().Length : 0);
                                int incomingSize = (mainArraySize + selArraySize) * 128 / 100;
                                while (currMemCacheSize + incomingSize > memCacheSize && inMemoryCache.Count > 0)
                                    removeImageFromCache(0);
                                for (int x = inMemoryCache.Count - 1; x >= 0; x--)
                                {
                                    ImageHolder h = (ImageHolder)inMemoryCache[x];
                                    Image2Pass pic = h.getAnElement();
                                    if (pic.getId() == imageid && pic.getWidth() == width && pic.getHeight() == height)
                                    {
                                        if (pic.cacheImage())
                                        {
                                            saveImage(Convert.ToString(imageid) + "x" + Convert.ToString(pic.getWidth()) + "x" + Convert.ToString(pic.getHeight()), irMsg);
                                        }

                                        currMemCacheSize += incomingSize;

                                        sbyte[] mainImg = irMsg.getImagedata();
                                        sbyte[] selImg = irMsg.getSelectimagedata();

                                        if (mainArraySize > 0)
                                        {
                                            int retVal;
                                            do
                                            {
                                                retVal = h.loadImages(mainImg, selImg, incomingSize);
                                                if (retVal == OUT_OF_MEMORY)
                                                {
                                                    if (x >= 0)
                                                    {
                                                        removeImageFromCache(0);
                                                        x--;
                                                    }
                                                    else
                                                        retVal = SUCCESS;
                                                }
                                                else if (retVal == OTHER_EX)
                                                {
                                                    if (x >= 0)
                                                        removeImageFromCache(x);
                                                    retVal = SUCCESS;
                                                }
                                            } while (retVal != SUCCESS);
                                            if (x >= 0 && !pic.cacheImage())
                                                removeImageFromCache(x);
                                            break;
                                        }
                                        else
                                        {
                                            if (x >= 0)
                                                removeImageFromCache(x);
                                            break;
                                        }
                                    }
                                }
                                if (irMsg.getDone())
                                {
                                    canvas.showPage(expectRefresh);
                                    expectRefresh = false;
                                    if (_imageMapCallback != null)
                                    {
                                        ImageMapComp cb = _imageMapCallback;
                                        _imageMapCallback = null;
                                        cb.imageCallback();
                                    }
                                }
                                break;
                            case MsgProtocol.MESSAGE_TYPE_RESPONSE_UPDATE:
                                if (canvas.showing == null)
                                    break;
                                IncomingMsgResponseUpdate updateMsg = (IncomingMsgResponseUpdate)m;
                                canvas.showing.callBack(updateMsg);
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                busy = false;
                expectRefresh = false;
                cleanBack();
                String errorText = ex.Message;
                if (errorText != null && errorText.Length > 0)
                    canvas.POPUP_show(errorText + "(4)", null);
                System.Console.Write(ex);
            }
        }

        //called to store the day required to optimize downloading
        public void store(sbyte[] d, String what)
        {
            fileCache.addData(what, d);
        }

        private void sendAddressBook(short num, String phrase)
        {
            OutgoingMsgAddressBook msg = OutgoingMessageFactory.mk_AddressBook();
            Microsoft.WindowsMobile.PocketOutlook.OutlookSession session = new Microsoft.WindowsMobile.PocketOutlook.OutlookSession();

            string error_message = "Error occurred. ";
            try
            {
                ArrayList names = new ArrayList();
                ArrayList numbers = new ArrayList();

                for(int i=0; i<session.Contacts.Items.Count; i++)
                {

                    string name = "No Name";
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    Microsoft.WindowsMobile.PocketOutlook.Contact item = (Microsoft.WindowsMobile.PocketOutlook.Contact)session.Contacts.Items[i];
                    name = (item.FirstName + " " + item.LastName).Trim();
                    if (name.Equals(""))
                        name = "No Name";

                    if (name.StartsWith(phrase))
                    {
                        string field = "Work";
                        string phone = item.BusinessTelephoneNumber;
                        phone = nullCheck(phone);
                        string phone2 = item.MobileTelephoneNumber;
                        phone2 = nullCheck(phone2);
                        string phone3 = item.HomeTelephoneNumber;
                        phone3 = nullCheck(phone3);
                        string phone4 = item.CompanyTelephoneNumber;
                        phone4 = nullCheck(phone4);
                        string phone5 = item.Business2TelephoneNumber;
                        phone5 = nullCheck(phone5);
                        string phone6 = item.Home2TelephoneNumber;
                        phone6 = nullCheck(phone6);
                        if (phone.Length > 0)
                        {
                            field = "Work";
                            if (builder.Length > 0)
                                builder.Append('|');
                            builder.Append(field).Append(":").Append(phone);
                        }
                        if (phone2.Length > 0)
                        {
                            field = "Mobile";
                            if (builder.Length > 0)
                                builder.Append('|');
                            builder.Append(field).Append(":").Append(phone2);
                        }
                        if (phone3.Length > 0)
                        {
                            field = "Home";
                            if (builder.Length > 0)
                                builder.Append('|');
                            builder.Append(field).Append(":").Append(phone3);
                        }
                        if (phone4.Length > 0)
                        {
                            field = "Company";
                            if (builder.Length > 0)
                                builder.Append('|');
                            builder.Append(field).Append(":").Append(phone4);
                        }
                        if (phone5.Length > 0)
                        {
                            field = "Work2";
                            if (builder.Length > 0)
                                builder.Append('|');
                            builder.Append(field).Append(":").Append(phone5);
                        }
                        if (phone6.Length > 0)
                        {
                            field = "Home2";
                            if (builder.Length > 0)
                                builder.Append('|');
                            builder.Append(field).Append(":").Append(phone6);
                        }
                        if (builder.Length > 0)
                        {
                            num--;
                            numbers.Add(builder.ToString());
                            names.Add(name);
                        }
                    }

                    if (num <= 0)
                        break;
                }
                if (names.Count > 0)
                {
                    string[] n = new string[names.Count];
                    names.CopyTo(n);
                    msg.setName(n);
                    n = new string[numbers.Count];
                    numbers.CopyTo(n);
                    msg.setPhonenumber(n);
                }
                else
                    msg.setMessage("No Names");
            }
            catch (Exception ex)
            {
                msg.setMessage("Error " + error_message + ex);
            }
            finally
            {

                session.Dispose();
            }

            DataOutputStream d = getWorkerMessage();
            d.write(msg.getMessage());
            sendWorkerMessage();
            setJciTimeout();
        }

        Gps _gps;
        bool supportGPS;
        public void locationCallBack(OutgoingMsgLocation loc)
        {
            try
            {
                DataOutputStream d = getWorkerMessage();
                d.write(loc.getMessage());
                sendWorkerMessage();
                setJciTimeout();
            }
            catch (Exception e)
            {
            }
            busy = false;
            canvas.hideLoading();
            sendQueueMessage();
        }

        private void refreshPage()
        {
            try
            {
                sendPageMessage(curRequest);
            }
            catch (Exception e)
            {
            }
        }

        private string nullCheck(string s)
        {
            if (s == null)
                return "";
            return s;
        }


        //To deal with the fact we redirect when a app closes itself, and we upon ASK about closing do a FASTBACK
        //This pops the top most and checks if it should stick
        private void cleanBack()
        {
            Request r = canvas.popBack();
            if (r != null && canvas.showing.id == r.page)
                curRequest = r;
            else
                canvas.addBack(r);
        }

        private void sendAppSelect()
        {
            try
            {
                DataOutputStream d = getWorkerMessage();
                d.writeUTF(REQUEST_SETUP);
                OutgoingMsgRequestSetup msg = OutgoingMessageFactory.mk_RequestSetup();
                msg.setPlatform("EVLADEX");
                msg.setProtocol(PROTOCOL_VERSION);
                String billModel = getAppProperty("Hombre-BM");
                msg.setBillingmodel(billModel);
                msg.setOrigin(getAppProperty("Hombre-Origin"));
                msg.setSubscriptiontype("full");
                msg.setMidletversion(getAppProperty("MIDlet-Version"));
                d.write(msg.getMessage());
                sendWorkerMessage();
            }
            catch (Exception ex)
            {
            }
        }

        public void processMessage(int category, int type, string data)
        {
            busy = false;
            if (category == MsgProtocol.EXCEPTION_URL)
            {
                setJciTimeout();
                String url = "";
                int idx = data.IndexOf("http:");
                if (idx != -1)
                {
                    url = data.Substring(idx);
                    data = data.Substring(0, idx);
                }
                canvas.POPUP_show(data, url);
            }
            else if (category == MsgProtocol.EXCEPTION_QUIT)
            {
                setJciTimeout();
                curRequest = canvas.popBack();
                canvas.POPUP_show(data, null);
            }
            else
                canvas.POPUP_show(data, null);
        }

        public void startPrefetch()
        {
            int value = 0;
            if (canvas.showing == null)
            {
                return;
            }
            if (canvas.showing.hasTimer())
            {
                try
                {
                    prefetchedPages.Add(canvas.showing.timerPage, value);
                }
                catch (Exception e)
                {
                }
            }
            Component[] links = canvas.showing.getLinks();
            if (links != null)
            {
                for (int x = 0; x < links.Length; x++)
                {

                    Request r = links[x].getRequest();
                    if (r != null && r.needsPrefetch())
                        prefetchedPages.Add(r, value);
                }
            }
            if (prefetchedPages.Count != 0)
                doPrefetch();
        }

        private void doPrefetch()
        {
            IEnumerator keys = prefetchedPages.Keys.GetEnumerator();
            while (keys.MoveNext())
            {
                Request r = (Request)keys.Current;
                if (prefetchedPages[r] is int)
                {
                    prefetching = r;
                    try
                    {
                        if (r.page >= 0)
                            sendPageMessage(r);
                        break;
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }


        public void showInfoScreen()
        {
            System.Text.StringBuilder infoStr = new System.Text.StringBuilder();
            infoStr.Append("CLIENT VERSION:");
            infoStr.Append(getAppProperty("MIDlet-Version") + "\n");
            infoStr.Append("SERVER URL:");
            infoStr.Append(getAppProperty("JCI-Host") + "\n");
            infoStr.Append("PROTOCOL VERSION:");
            infoStr.Append(PROTOCOL_VERSION + "\n");
            infoStr.Append("APPLICATION NAME:");
            infoStr.Append(_jci.getProduct() + "\n");
            infoStr.Append("APPLICATION VERSION:");
            infoStr.Append(appVersion + "\n");
            infoStr.Append("HANDSET MODEL:");
            infoStr.Append(getDeviceModel() + "\n");
            infoStr.Append("PHONE NUMBER:");
            infoStr.Append(_jci.getPhoneNumber() + "\n");
            MessageBox.Show(infoStr.ToString(), "INFO");
        }

        public void showCreditScreen()
        {
            System.Text.StringBuilder creditStr = new System.Text.StringBuilder();
            creditStr.Append("Introducting the original GR (NKA Hombre) platform team\n");
            creditStr.Append("The App and Video Guru: Sam Rivers\n");
            creditStr.Append("The Man behind the BREW and EVLADEX: Lee Morgan\n");
            creditStr.Append("Our Fearless Leader: Pat Quinn\n");
            creditStr.Append("The Father of all that is GR: Jordan A. Blake\n\n");
            creditStr.Append("Special Thanks to the JCI team: Casey Hart and Robin Vale");
            MessageBox.Show(creditStr.ToString(), "CREDIT");
        }

        public void setup()
        {
            lock (aLock)
            {
                if (_jci == null)
                {
                    _jci = new JCI(this, this, this);
                    if (_resetJci != null)
                        _jci.setProduct(_resetJci);
                    else
                           _originalProductId = _jci.getProduct();
                    _jci.connect();
                }
            }
        }

        public void resume()
        {
            if (_jci.isConnected())
            {
                try
                {
                    System.Threading.Thread.Sleep(4000);
                }
                catch (Exception e)
                {
                    System.Console.Write(e.Message);
                }
            }
            cleanBack();
            canvas.RESUMING_POPUP_show("Resuming connection. Please Wait. Press EXIT to quit the application.");
            _jci.resume();
        }

        public void pause()
        {
            pause(false);
        }

        public void pause(bool skipGoodbye)
        {
            _isPaused = true;
            if (skipGoodbye)
                _jci.disconnect(true);
            else
                _jci.pause();
        }
        public void quit()
        {
            canvas.cleanUp();
            Application.Exit();
        }


        public void resumeThread(int type)
        {
            if (_isPaused && type == 1 && !_isRestarting)
            {
                _isPaused = false;
                canvas.hidePopup(true);
                if (_resumeRequest != null)
                {
                    getPage(_resumeRequest, _resumeRequest.keepInBack());
                    _resumeRequest = null;
                }
            }
            else if (_isRestarting && type == 2)
            {
                _isPaused = false;
                _isRestarting = false;
                canvas.hidePopup(true);
            }
        }

        private DataOutputStream getWorkerMessage()
        {
            DataOutputStream dos = _jci.getMessage(JCI.MSG_GROUP_GAME_SERVER, JCI.MSG_TYPE_GME_WKR_MESSAGE);
            if (dos == null)
                throw new IOException("JCI get message is null.  Try later");
            return dos;
        }

        private void sendWorkerMessage()
        {
            if (_jci.isConnected())
            {
                setJciTimeout(true);
                _jci.sendMessage();
            }
            else
                resume();
        }

        public MEMORYSTATUS getMemoryInformation()
        {
            var memStatus = new MEMORYSTATUS();
            GlobalMemoryStatus(ref memStatus);
            return memStatus;
        }

        public void sendHandsetInfo()
        {
            try
            {
                DataOutputStream d = getWorkerMessage();
                OutgoingMsgHandset msg = OutgoingMessageFactory.mk_Handset();  
                MEMORYSTATUS mem = getMemoryInformation();  
                msg.setFreememory(mem.dwAvailPhys);  
                msg.setScreenwidth(canvas.pp_canvas_width);  
                msg.setScreenheight(canvas.pp_canvas_height);  
                
                String profiles = getAppProperty("MicroEdition-Configuration");  
                msg.setMidpprofile(profiles);  
                using (System.Drawing.Font font = new System.Drawing.Font("Arial", MFont.getSmallFontSize(), System.Drawing.FontStyle.Regular))
                    msg.setSmallplainfont(writeFont(font));
                using (System.Drawing.Font font = new System.Drawing.Font("Arial", MFont.getMediumFontSize(), System.Drawing.FontStyle.Regular))
                    msg.setMedplainfont(writeFont(font));
                using (System.Drawing.Font font = new System.Drawing.Font("Arial", MFont.getLargeFontSize(), System.Drawing.FontStyle.Regular))
                    msg.setLargeplainfont(writeFont(font));
                using (System.Drawing.Font font = new System.Drawing.Font("Arial", MFont.getSmallFontSize(), System.Drawing.FontStyle.Bold))
                    msg.setSmallboldfont(writeFont(font));
                using (System.Drawing.Font font = new System.Drawing.Font("Arial", MFont.getMediumFontSize(), System.Drawing.FontStyle.Bold))
                    msg.setMedboldfont(writeFont(font));
                using (System.Drawing.Font font = new System.Drawing.Font("Arial", MFont.getLargeFontSize(), System.Drawing.FontStyle.Bold))
                    msg.setLargeboldfont(writeFont(font));
                d.write(msg.getMessage());  
                sendWorkerMessage();
            }
            catch (System.Exception e)
            {  
                e.ToString();
            }  
        }

        private short[] writeFont(System.Drawing.Font f)
        {
            short[] message = new short[98];
            int idx = 0;

            using (var bmp = new System.Drawing.Bitmap(1, 1))
            {
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp);
                System.Drawing.SizeF ss = g.MeasureString("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ", f);
                int h = ss.ToSize().Height;
                message[idx++] = (short)h;
                message[idx++] = 0;

                for (int i = 32; i < 127; i++)
                {
                    message[idx++] = (short)g.MeasureString("" + Convert.ToChar(i), f).ToSize().Width;
                }
                g.Dispose();
                bmp.Dispose();
                message[idx] = 0;
                return message;
            }
        }

        private void getStartupInfo(bool lite, bool anim)
        {
            try
            {
                OutgoingMsgRequestStartup msg = OutgoingMessageFactory.mk_RequestStartup();
                bool needStyleSheet = false;
                byte[] cachedData = fileCache.getData(FileCache.CSS);
                if (cachedData != null)
                {
                    IncomingMsgResponseMCSS m = new IncomingMsgResponseMCSS(new DataInputStream(new MemoryStream(cachedData)), 0);
                    m.read();
                    MCSS.parseMCSS(m);
                    if (m.getThreetap().Equals(TWO_TAP))
                        MemoryThreeTap.parseTwoTap(m.getThreetap());
                    else
                        MemoryThreeTap.parseThreeTap(m.getThreetap());
                    msg.setNeedmcss(false);
                    MCSS.parseMCSS(m);
                }
                else
                {
                    msg.setNeedmcss(true);
                    needStyleSheet = true;
                }
                cachedData = fileCache.getData(FileCache.LOADING);
                if (cachedData != null)
                {
                    IncomingMsgResponseLoading m = new IncomingMsgResponseLoading(new DataInputStream(new MemoryStream(cachedData)), 0);
                    m.read();
                    canvas.parseLoading(m);
                    expectLoading = false;
                    msg.setNeedloading(false);
                }
                else
                {
                    msg.setNeedloading(false);
                    expectLoading = false;
                }
                if (needStyleSheet || expectLoading)
                {
                    DataOutputStream d = getWorkerMessage();
                    d.write(msg.getMessage());
                    sendWorkerMessage();
                }
                else
                {
                    resumeThread(2);
                    getPage(curRequest, false);
                }
            }
            catch (Exception ex)
            {
            }
        }

        public void sendSizeChanged(bool asRefresh)
        {
            try
            {
                OutgoingMsgRequestSizeChanged size = OutgoingMessageFactory.mk_RequestSizeChanged();
                size.setNewwidth(canvas.pp_canvas_width);
                size.setNewheight(canvas.pp_canvas_height);
                canvas.showLoading(canvas.ppGetScreen() == GraphicalCanvas.VIDEO_SCREEN);
                expectRefresh = asRefresh;
                canvas.sizeChanging = true;
                DataOutputStream d = getWorkerMessage();
                d.write(size.getMessage());
                sendWorkerMessage();
                if (curRequest != null)
                    sendPageMessage(curRequest);
            }
            catch (Exception ex)
            {
            }
        }

        public void storePrefetch(Page page)
        {
            if (prefetching != null && prefetchedPages.ContainsKey(prefetching))
            {
                prefetchedPages.Remove(prefetching);
                prefetchedPages.Add(prefetching, page);
            }
            prefetching = null;
            doPrefetch();
        }


        //go through the newimages recieved from server, if image is available in memory, cool else send
        //the ids to server to get the images required for the 2nd pass
        private bool secondPass(ArrayList newimages, int pageId)
        {
            bool sentMessage = false;
            try
            {
                OutgoingMsgSecondPass msg = OutgoingMessageFactory.mk_SecondPass();
                ArrayList imgs = new ArrayList();
                for (int x = 0; x < newimages.Count; x++)
                {
                    Image2Pass img = (Image2Pass)newimages[x];
                    ImageHolder h = null;
                    int index = -1;
                    for (int y = 0; y < inMemoryCache.Count; y++)
                    {
                        h = (ImageHolder)inMemoryCache[y];
                        if (h.equals(img))
                        {
                            if (h.isNew() || h.isLoaded())
                                index = y;
                            else
                                removeImageFromCache(y);
                            break;
                        }
                    }
                    if (index != -1)
                    {
                        inMemoryCache.RemoveAt(index);
                        h.addImage(img);
                        if (img.alwaysRefresh())
                        {
                            OutgoingMsgImage omgImage = OutgoingMessageFactory.mk_Image();
                            omgImage.setImageid(img.getId());
                            omgImage.setParam1(img.getWidth());
                            omgImage.setParam2(img.getHeight());
                            imgs.Add(omgImage);
                        }
                        inMemoryCache.Add(h);
                        continue;
                    }
                    {

                        h = new ImageHolder(img);
                        inMemoryCache.Add(h);
                        Image2Pass pic = h.getAnElement();
                        int id = pic.getId();

                        byte[] cachedData = null;
                        if ((cachedData = fileCache.getData(Convert.ToString(id) + "x" + Convert.ToString(pic.getWidth()) + "x" + Convert.ToString(pic.getHeight()))) != null)
                        {
                            processCommand(JCI_MSG_RECEIVE_DATA, new DataInputStream(new MemoryStream(cachedData)));
                        }
                        else
                        {
                            OutgoingMsgImage omgImage = OutgoingMessageFactory.mk_Image();
                            omgImage.setImageid(pic.getId());
                            omgImage.setParam1(pic.getWidth());
                            omgImage.setParam2(pic.getHeight());
                            imgs.Add(omgImage);
                        }
                    }

                }
                msg.setImages(imgs);
                if (sound != null && !sound.isSoundLoaded())
                {
                    msg.setSoundid(sound.getId());
                }
                if (msg.size() > 3)
                {
                    DataOutputStream dos = getWorkerMessage();
                    msg.setPageid(pageId);
                    dos.write(msg.getMessage());
                    sendWorkerMessage();
                    sentMessage = true;
                }
            }
            catch (IOException e)
            {
            }
            return sentMessage;
        }

        public bool getPage(Request r, bool keep)
        {
            try
            {
                if (r.isConfirmed())
                {
                    switch (r.page)
                    {
                        case MsgProtocol.LINK_ADDTOWEBFAVORITE:
                            canvas.POPUP_show("Sorry, bookmarking is not supported on this handset.", null);
                            break;
                        case MsgProtocol.LINK_ADDTOSHORTCUTS:
                            canvas.POPUP_show("Sorry, bookmarking is not supported on this handset.", null);
                            break;
                        case MsgProtocol.LINK_NEWAPP:
                            newApplication(r._params);
                            canvas.showLoading();
                            break;
                        case MsgProtocol.LINK_CALLAPP:
                            callApplication(r);
                            canvas.showLoading();
                            break;
                        case MsgProtocol.LINK_FASTBACK:
                            canvas.goBack();
                            break;
                        case MsgProtocol.LINK_CALL:
                            canvas.hideLoading();
                            call(r._params);
                            break;
                        case MsgProtocol.LINK_LAUNCHURL:
                            canvas.hideLoading();
                            launchUrl(r._params, false);
                            break;
                        case MsgProtocol.LINK_LAUNCHURLQUIT:
                            canvas.hideLoading();
                            launchUrl(r._params, true);
                            break;
                        case MsgProtocol.LINK_EXIT:
                            canvas.hideLoading();
                            exitMIDlet();
                            break;
                        default:
                            if (!_jci.isConnected())
                            {
                                _resumeRequest = r;
                                resume();
                                return false;
                            }
                            if (canvas.showing != null && !canvas.showing.hasTimer())
                            {
                                canvas.showLoading(r.suppressLoading());
                            }
                            if (keep && curRequest != null)
                                canvas.addBack(curRequest);
                            curRequest = r;
                            // a flagged link or the timer page, which startPrefetch fetches ahead
                            if (prefetchedPages.ContainsKey(r))
                            {
                                Object o = prefetchedPages[r];
                                if (o is Page)
                                {
                                    prefetching = null;
                                    prefetchedPages.Clear();
                                    canvas.firstPassComplete((Page)o);
                                    canvas.showPage(false);
                                    sendQueueMessage();
                                    return true;
                                }
                                else if (r == prefetching)
                                {
                                    prefetching = null;
                                    prefetchedPages.Clear();
                                    return true;
                                }
                            }
                            prefetchedPages.Clear();
                            sendPageMessage(r);
                            break;
                    }
                }
                else
                {
                    canvas.POPUP_show(r);
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                ex.ToString();
            }
            prefetchedPages.Clear();
            return true;
        }


        public void launchUrl(String url, bool forceQuit)
        {
            System.Diagnostics.Process.Start("IExplore.exe", url);

            if (forceQuit)
                quit();
        }


        /// <summary>
        /// Ends this session and starts one for the product app through startApp's reset, as the
        /// program starts: its setup brings its own first page, style sheet and cache.
        /// </summary>
        private void newApplication(String app)
        {
            _jci.disconnect();
            _jci.Dispose();
            _jci = null;
            canvas.clearBack();
            curRequest = null;
            fileCache = null;
            busy = false;
            firstPage = true;
            if (canvas.showing != null)
            {
                canvas.showing.shutDown();
                canvas.showing = null;
            }
            _resetJci = app;
            startApp();
        }

        private void callApplication(Request r)
        {
            newApplication(r._params);
        }

        private void sendPageMessage(Request r)
        {
            OutgoingMsgRequestPage msg = OutgoingMessageFactory.mk_RequestPage();
            if (canvas.showing != null)
            {
                msg.setTimeshowing(canvas.showing.getShowtime());
                msg.setLinkidxselected(canvas.showing.getLinkIdx());
                msg.setScrollval((short)canvas.showing.getScroll());
            }
            msg.setPageid(r.page);
            msg.setContentint(r.id);
            msg.setParams(r._params);
            messageQueue.Add(msg.getMessage());
            if (!busy)
                sendQueueMessage();
        }

        private void sendQueueMessage()
        {
            bool ret = messageQueue.Count == 0;
            while (!ret)
            {
                try
                {
                    DataOutputStream d = getWorkerMessage();
                    ret = true;
                    byte[] q = (byte[])messageQueue[0];
                    d.write(q, 0, q.Length);
                    busy = true;
                    sendWorkerMessage();
                    messageQueue.RemoveAt(0);
                }
                catch (Exception e)
                {
                    try
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                    catch (Exception t)
                    {
                    }
                }
            }
        }

        public void exitMIDlet()
        {
            if (isOriginalApp())
            {
                inMemoryCache.Clear();
                try
                {
                    canvas.exiting = true;
                    if (_jci != null)
                    {
                        _jci.disconnect();
                        _jci.Dispose();
                        _jci = null;
                    }
                }
                catch (Exception e)
                {
                }
                canvas.ppSetScreen(GenericReaderCanvas.PP_SCREEN_OUTRO);
            }
            else
            {
                newApplication(_originalProductId);
                canvas.showLoading();
            }
        }

        private bool isOriginalApp()
        {
            return _jci == null || _jci.getProduct().Equals(_originalProductId);
        }

        private void removeImageFromCache(int idx)
        {
            ImageHolder h = (ImageHolder)inMemoryCache[idx];

            currMemCacheSize -= h.getSize();
            inMemoryCache.RemoveAt(idx);
            h.Dispose();
            h = null;
            GC.Collect();
        }

        /* update handler */
        public bool sendTickerCompUpdate(TickerComp callback)
        {
            bool sent = false;
            try
            {
                OutgoingMsgRequestUpdate update = OutgoingMessageFactory.mk_RequestUpdate();
                update.setId(callback.getId());
                DataOutputStream d = getWorkerMessage();
                d.write(update.getMessage());
                sendWorkerMessage();
                sent = true;
            }
            catch (Exception E)
            {
            }
            return sent;
        }

        public bool sendWordListRequest(UserInputComp input, string s)
        {
            bool sent = false;
            if (s.Length > 0)
            {
                try
                {
                    OutgoingMsgRequestUpdate update = OutgoingMessageFactory.mk_RequestUpdate();
                    update.setId(input.getId());

                    OutgoingMsgUpdateWordlist obj = OutgoingMessageFactory.mk_UpdateWordlist();
                    obj.setWord(s);
                    update.setWordlist(obj);
                    DataOutputStream d = getWorkerMessage();
                    d.write(update.getMessage());
                    sendWorkerMessage();
                    sent = true;
                }
                catch (Exception E)
                {
                    System.Console.WriteLine(E.StackTrace);
                }
            }
            return sent;
        }

        public bool sendCanvasCompUpdate(CanvasComp callback)
        {
            bool sent = false;
            try
            {
                OutgoingMsgRequestUpdate update = OutgoingMessageFactory.mk_RequestUpdate();
                update.setId(callback.getId());
                OutgoingMsgUpdateCanvas obj = OutgoingMessageFactory.mk_UpdateCanvas();
                obj.setIds(callback.getItemIds());
                obj.setRatiox(callback.getRatioX());
                obj.setRatioy(callback.getRatioY());
                update.setCanvas(obj);
                DataOutputStream d = getWorkerMessage();
                d.write(update.getMessage());
                sendWorkerMessage();
                sent = true;
            }
            catch (Exception E)
            {
                System.Console.WriteLine(E.StackTrace);
            }
            return sent;
        }

        public void sendImageMap(ImageMapComp map)
        {
            if (_imageMapCallback == null)
            {
                _imageMapCallback = map;

                bool noSecondPass = ! (secondPass(_imageMapCallback.getQueue(), canvas.showing.id));
                if (noSecondPass)
                {
                    _imageMapCallback = null;
                    map.imageCallback();
                }
            }
        }

        //called if the ImageMapComp has realized it will exceed mem, so flush items outside of range immediately
        public void cleanMapCache(int compid)
        {
            for (int x = 0; x < inMemoryCache.Count; x++)
            {
                ImageHolder h = (ImageHolder)inMemoryCache[x];
                if (h.getId() < MsgProtocol.IMAGEMAP_BUCKET && h.getHeight() == compid)
                {
                    removeImageFromCache(x);
                    x--;
                }
            }
            _imageMapCallback = null;
        }

        public bool sendTableCompUpdate(TableComp callback)
        {
            bool sent = false;
            try
            {
                OutgoingMsgRequestUpdate update = OutgoingMessageFactory.mk_RequestUpdate();
                update.setId(callback.getId());
                OutgoingMsgUpdateTable obj = OutgoingMessageFactory.mk_UpdateTable();
                obj.setNumofrows((sbyte)callback.getNumRows());
                obj.setNumofcols((sbyte)callback.getNumCols());
                update.setTable(obj);
                DataOutputStream d = getWorkerMessage();
                d.write(update.getMessage());
                sendWorkerMessage();
                sent = true;
            }
            catch (Exception E)
            {
            }
            return sent;
        }

        public void sendCameraData(sbyte[] data, string mess)
        {
            try
            {
                OutgoingMsgCamera msg = OutgoingMessageFactory.mk_Camera();
                msg.setDatatype("jpeg");
                msg.setData(data);
                msg.setErrmessage(mess);
                DataOutputStream d = getWorkerMessage();
                d.write(msg.getMessage());
                sendWorkerMessage();
            }
            catch (Exception e)
            {
            }
            setJciTimeout();
        }

        private bool _forcePopupError;

        // processError
        // 1. Suppresses error popup in certain cases
        public void processError(int type, int error, string message)
        {
            if (canvas.exiting)
                return;
            GC.Collect();

            bool forcePopup = _forcePopupError;
            _forcePopupError = false;
            busy = false;
            _errorCount++;
                if (_jci != null)
                {
                    setJciTimeout();
                }
            resumeThread(1);
            if (_errorCount > 3)
            {
                canvas.POPUP_show("No connection currently available.  Please try again later.", "");
            }
            else if(error == JCI.JCI_ERROR_UNSPECIFIED_APPLICATION)
            { 
                pause(CALL_PAUSE);
            }
            else if ((type == JCI_MSG_SESSION_FAILED_UNSPECIFIED || type == JCI_MSG_SESSION_FAILED) && error != JCI.JCI_ERROR_TIMEOUT)
            {
                if (_jci != null)
                {
                    if (_jci.isConnected() || forcePopup)
                    {
                        pause(CALL_PAUSE);
                        canvas.POPUP_errorshow(message + " Try to resume?  NO will exit application.(9)");
                    }
                    else
                    {
                        pause(CALL_PAUSE);
                        canvas.POPUP_errorshow(message + " Try to resume?  NO will exit application.");
                    }
                }
                else
                {
                    canvas.POPUP_errorshow(message + " Try to resume?  NO will exit application.");
                }
            }
            else if (error == JCI.JCI_ERROR_TIMEOUT)
            {
                restartApplication();
            }
            else
            {
                canvas.POPUP_show(message + "(2)", null);
            }

        }



        private void saveImage(String name, IncomingMessage msg)
        {
            try
            {
                sbyte[] b = msg.getBuffer();
                sbyte[] store = new sbyte[b.Length + 1];
                store[0] = MsgProtocol.MESSAGE_TYPE_RESPONSE_IMAGE;
                System.Buffer.BlockCopy(b,0,store,1,b.Length);
                fileCache.addData(name, store);
            }
            catch (IOException e)
            {
            }
        }
        public void restartApplication()
        {
            _isRestarting = true;
            canvas.clearBack();
            curRequest = null;
            busy = false;
            firstPage = true;
            if (canvas.showing != null)
            {
                canvas.showing.shutDown();
                canvas.showing = null;
            }
            if (_jci.isConnected())
            {
                _isPaused = true;
                sendAppSelect();
            }
            else
            {
                _isPaused = true;
                _jci.connect();
            }
            canvas.RESUMING_POPUP_show("Could not resume current session. Restarting application. Press EXIT to quit.");
        }

        public void setJciTimeout()
        {
            setJciTimeout(false);
        }
        public void setJciTimeout(bool forcePopup)
        {
            if (_jci != null)
            {
                _jci.timeoutIn(_jciTimeout);
                _forcePopupError = forcePopup;
            }
        }
        private int _jciTimeout;
        private bool firstPage;
        public bool hasCamera;
        private Request _resumeRequest;

        class ImageHolder : IDisposable
        {
            ArrayList _images;
            Image2Pass _first;
            int size;
            bool newImage;

            public void Dispose()
            {
                _images.Clear();
                _first.Dispose();
            }

            public ImageHolder(Image2Pass first)
            {
                newImage = true;
                _first = first;
                _images = new ArrayList(3);
                _images.Add(first);
            }
            public bool isNew()
            {
                return newImage;
            }
            public void addImage(Image2Pass img)
            {
                if (_first.isLoaded())
                    img.swapWith(_first);
                if (_images.Count == 0)
                    _first = img;
                _images.Add(img);
            }
            public int loadImages(sbyte[] mainImg, sbyte[] selImg, int incomingSize)
            {
                int result = GenericReader.SUCCESS;
                size = incomingSize;
                try
                {
                    _first.loadImage(mainImg, 0, mainImg.Length);
                    if (selImg != null && selImg.Length > 0)
                        _first.loadSelImage(selImg, 0, selImg.Length);
                    for (int x = 1; x < _images.Count; x++)
                    {
                        Image2Pass img = (Image2Pass)_images[x];
                        img.swapWith(_first);
                    }
                    newImage = false;
                }
                catch (OutOfMemoryException e)
                {
                    result = GenericReader.OUT_OF_MEMORY;
                }
                catch (Exception t)
                {
                    result = GenericReader.OTHER_EX;
                }
                _images.Clear();
                return result;
            }
            public Image2Pass getAnElement()
            {
                return _first;
            }
            public bool isLoaded()
            {
                return _first.isLoaded();
            }
            public bool equals(Object o)
            {
                Image2Pass img = (Image2Pass)o;
                return (img.getId() == _first.getId() && img.getWidth() == _first.getWidth() && img.getHeight() == _first.getHeight());
            }
            public int getSize()
            {
                return size;
            }
            public int getId()
            {
                return _first.getId();
            }
            public int getHeight()
            {
                return _first.getHeight();
            }
        }

        [DllImport("coredll.dll")]
        private static extern void GlobalMemoryStatus(ref MEMORYSTATUS pMS);

        #region Nested type: MEMORYSTATUS

        public struct MEMORYSTATUS
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public uint dwTotalPhys;
            public uint dwAvailPhys;
            public uint dwTotalPageFile;
            public uint dwAvailPageFile;
            public uint dwTotalVirtual;
            public uint dwAvailVirtual;
        }
        #endregion
    }

}
