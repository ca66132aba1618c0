/*
 * Connects over TCP to a model service container and reports a model instance's lifecycle to it as
 * text commands of the form {command}instanceId&arguments. onInitialize must come first: it
 * connects, starts a receiving thread and reads the mapping library and instance directories from
 * the init reply. Each later command method sets its own status and sends its command. It then
 * blocks in wait until the receiving thread stores the reply in mReceivedString and sets the
 * matching END status, the thread dies, or a deadline passes, and finally parses the reply.
 * Request data is filled by onRequestData and read through getters, while response data is set
 * through setters and consumed by onResponseData; onFinalize closes the link and kills the
 * process.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;

namespace ELVATIA.Model
{
	/// <summary>
	/// Each operation has a BEGIN, a middle and an END value: the calling side sets BEGIN and the
	/// middle value, and only the receiving thread sets the END value that wait polls for;
	/// EMCS_UNKOWN is the value before onInitialize.
	/// </summary>
	public enum	EModelContextStatus
	{
		EMCS_INIT_BEGIN = 0,
		EMCS_INIT = 1,
		EMCS_INIT_END = 2,
		EMCS_STATE_ENTER_BEGIN = 3,
		EMCS_STATE_ENTER = 4,
		EMCS_STATE_ENTER_END =5,
		EMCS_EVENT_BEGIN = 6,
		EMCS_EVENT = 7,
		EMCS_EVENT_END = 8,
		EMCS_REQUEST_BEGIN = 9,
		EMCS_REQUEST = 10,
		EMCS_REQUEST_END = 11,
		EMCS_RESPONSE_BEGIN = 12,
		EMCS_RESPONSE =13,
		EMCS_RESPONSE_END = 14,
		EMCS_POST_BEGIN =15,
		EMCS_POST = 16,
		EMCS_POST_END = 17,
		EMCS_STATE_LEAVE_BEGIN = 18,
		EMCS_STATE_LEAVE = 19,
		EMCS_STATE_LEAVE_END = 20,
		EMCS_FINALIZE_BEGIN = 21,
		EMCS_FINALIZE = 22,
		EMCS_FINALIZE_END = 23,
		EMCS_COMMON_BEGIN	= 24,
		EMCS_COMMON_REQUEST = 25,
		EMCS_COMMON_END = 26,
		EMCS_UNKOWN = 27,
	}

	/// <summary>
	/// Parsed from and written as the bracketed flag text OK, NOTREADY or ERROR in the messages;
	/// ERDF_UNKNOW is the value left by a reset.
	/// </summary>
	public enum ERequestResponseDataFlag
	{
		ERDF_OK,
		ERDF_NOTREADY,
		ERDF_ERROR,
		ERDF_UNKNOW,
	}
	/// <summary>
	/// Each value maps to a bracketed MIME text such as XML|STREAM or RAW|FILE; ERDM_UNKNOW is the
	/// reset value and adds no MIME tag to a response.
	/// </summary>
	public enum ERequestResponseDataMIME
	{
		ERDM_XML_STREAM = 0,
		ERDM_ZIP_STREAM = 1,
		ERDM_RAW_STREAM = 2,
		ERDM_XML_FILE = 3,
		ERDM_ZIP_FILE = 4,
		ERDM_RAW_FILE = 5,
		ERDM_UNKNOW = 6,
	}
	public class ModelServiceContext
	{
		/// <summary>
		/// Receiving thread started by onInitialize; wait stops polling once it is no longer alive.
		/// </summary>
		private Thread		mThreadId;
		/// <summary>
		/// Volatile because the receiving thread writes the END values while the calling thread
		/// polls them in wait.
		/// </summary>
		private volatile EModelContextStatus mContextStatus;
		
		private int			mPort; 
		private string		mHost;
		private Guid		mInstaceId;
		private string		mMappingLibDir;
		private string		mInstanceDir;
		private Socket		mClientSocket;

		private string		mSendBuf;
		private string		mReceiveBuf;
		/// <summary>
		/// Latest full reply text, written by the receiving thread before it sets the matching
		/// status and read by each command method after wait returns.
		/// </summary>
		private volatile string		mReceivedString;

		/// <summary>
		/// mCurrentState is set by onEnterState and mCurrentEvent by onFireEvent;
		/// getCurrentDataDirectory uses both as folder names.
		/// </summary>
		private string		mCurrentState;
		private string		mCurrentEvent;

		/// <summary>
		/// Filled from the last onRequestData reply and read through the getRequestData getters.
		/// </summary>
		private ERequestResponseDataFlag mRequestDataFlag;
		private ERequestResponseDataMIME mRequestDataMIME;
		private string      mRequestDataBody;

		/// <summary>
		/// Set by the caller through the setters, sent by onResponseData and reset by it
		/// afterwards.
		/// </summary>
		private ERequestResponseDataFlag mResponseDataFlag;
		private ERequestResponseDataMIME mResponseDataMIME; 
		private string				mResponseDataBody;

		/// <summary>
		/// Appended to the init message, so it only takes effect when set before onInitialize.
		/// </summary>
		private string				mDebugScriptFile;

		/// <summary>
		/// The response flag and MIME are not set here, so until the first onResponseData they hold
		/// the enum zero values ERDF_OK and ERDM_XML_STREAM.
		/// </summary>
		public ModelServiceContext()
		{
			mContextStatus = EModelContextStatus.EMCS_UNKOWN;
			mDebugScriptFile = "";
			mResponseDataBody = "";
		}

		/// <summary>
		/// Connects, starts the receiving thread, sends "{init}id&amp;debugScript" and reads the
		/// two directories from the reply; a non-numeric pPort makes Convert.ToInt32 throw.
		/// </summary>
		public Guid onInitialize(string pHost, string pPort,string pInstanceID)
		{
			mHost = pHost;
			mPort = Convert.ToInt32(pPort);
			// An instance id that is not a valid Guid becomes Guid.Empty and is still sent and
			// returned.
			try{
			mInstaceId = new Guid(pInstanceID);
			}
			catch(Exception e)
			{
				mInstaceId = Guid.Empty;
			}

			int rt = bindSocket();
			if (rt != 0)
			{
				Console.WriteLine("Init Failed! Cannot Connect Model Service Container");
				Process currentProcess = Process.GetCurrentProcess();
				currentProcess.Kill();
				return Guid.Empty;	
				//无法与容器通讯，需要自己退出
			}
			if (rt == 0)
			{
				
				ParameterizedThreadStart ts = new ParameterizedThreadStart(ThreadMain);
				mThreadId = new Thread(ts);
				mThreadId.Start(this);
				if (mThreadId == null)
				{
					Console.Write("create thread error\n");
				}
			}



			// These writes happen before the send, so they cannot overwrite the END value the
			// reply produces.
			mContextStatus = EModelContextStatus.EMCS_INIT_BEGIN;
			mContextStatus = EModelContextStatus.EMCS_INIT;
			mSendBuf = "";
			mSendBuf =  "{init}"+mInstaceId.ToString()+"&"+mDebugScriptFile;


			sendMessage(mSendBuf);
			//系统会自动接受回应然后被线程修改状态
			//同时生成相关的返回值,把阻塞的线程激活


			wait(1000,EModelContextStatus.EMCS_INIT_END);
			int p = mReceivedString.IndexOf('}');

			//从初始化回应中获得容器给定的配置信息
			string prarInfo = mReceivedString.Substring(p+1,mReceivedString.Length-p-1); //第一个}内容必为{},减去
			// With a reply "{Initialized}[lib][inst]", prarInfo is "[lib][inst]"; the first
			// bracket pair gives mMappingLibDir "lib" and the last pair gives mInstanceDir "inst",
			// so with a single pair both directories get the same text and any middle pairs are
			// ignored.
			int q = prarInfo.IndexOf('[');
			int w = prarInfo.IndexOf(']');
			mMappingLibDir = prarInfo.Substring(q+1,w-q-1);

			q = prarInfo.LastIndexOf('[');
			w = prarInfo.LastIndexOf(']');
			mInstanceDir = prarInfo.Substring(q+1,w-q-1);


			return mInstaceId;
		}

		/// <summary>
		/// Records the state for getCurrentDataDirectory, sends "{onEnterState}id&amp;state" and
		/// prints the reply header; it always returns 0.
		/// </summary>
		public int onEnterState(string pStateId)
		{
			mCurrentState = pStateId;
			mContextStatus = EModelContextStatus.EMCS_STATE_ENTER_BEGIN; 
			

			mSendBuf = "";
			mSendBuf =  "{onEnterState}"+mInstaceId.ToString()+"&"+pStateId;
			mContextStatus = EModelContextStatus.EMCS_STATE_ENTER; 
			sendMessage(mSendBuf);
			
			wait(1000,EModelContextStatus.EMCS_STATE_ENTER_END);
			// If wait timed out, mReceivedString is empty, p is -1 and mes ends up as just the
			// newline.
			int p = mReceivedString.IndexOf('}');
			string mes = mReceivedString.Substring(0,p+1);
			mes += "\n";
			Console.Write(mes);

			return 0;
		}

		/// <summary>
		/// Same pattern with "{onFireEvent}id&amp;state&amp;event"; only the event is recorded, and
		/// mCurrentState keeps the value from onEnterState.
		/// </summary>
		public int onFireEvent(string pStateId,string pEventId)
		{
			mCurrentEvent = pEventId;
			mContextStatus = EModelContextStatus.EMCS_EVENT_BEGIN; 
			

			mSendBuf = "";
			mSendBuf = "{onFireEvent}"+mInstaceId.ToString()+"&"+pStateId + "&" +pEventId;
			mContextStatus = EModelContextStatus.EMCS_EVENT; 
			sendMessage(mSendBuf);
			wait(1000,EModelContextStatus.EMCS_EVENT_END);
			int p = mReceivedString.IndexOf('}');
			string mes = mReceivedString.Substring(0,p+1);
			mes += "\n";
			Console.Write(mes);

			return 0;
		}

		/// <summary>
		/// Expects a reply such as "{Request Data Notified}[OK][XML|FILE]d.xml", which yields flag
		/// ERDF_OK, MIME ERDM_XML_FILE and body "d.xml".
		/// </summary>
		public int onRequestData(string pStateId, string pEventId)
		{
			resetRequestDataInfo();

			mContextStatus = EModelContextStatus.EMCS_REQUEST_BEGIN; 
			

			mSendBuf = "";
			mSendBuf = "{onRequestData}"+mInstaceId.ToString()+"&"+pStateId + "&" +pEventId;
			mContextStatus = EModelContextStatus.EMCS_REQUEST; 
			sendMessage(mSendBuf);
			
			wait(1000,EModelContextStatus.EMCS_REQUEST_END);
			int p = mReceivedString.IndexOf('}');
			string mes = mReceivedString.Substring(0,p+1);
			// The body starts after the second ']' in the whole reply, so it may itself contain
			// brackets.
			p = mReceivedString.IndexOf(']', mReceivedString.IndexOf(']') + 1);
			string dataStream = mReceivedString.Substring(p+1,mReceivedString.Length-p-1);
			
			Console.Write(mes);

			int o,t;
			string sflag, smime;
			// The flag is the text inside the first bracket pair of the reply.
			o = mReceivedString.IndexOf('[');
			t = mReceivedString.IndexOf(']');
			sflag = mReceivedString.Substring(o+1,t-o-1);
			if(sflag == "OK"){
				mRequestDataFlag = ERequestResponseDataFlag.ERDF_OK;
				Console.Write("[OK]\n");
			}
			else
			{
				// Any flag other than OK or NOTREADY counts as an error; both non-OK cases print
				// [ERROR] and clear the body.
				mRequestDataFlag = sflag == "NOTREADY" ? ERequestResponseDataFlag.ERDF_NOTREADY : ERequestResponseDataFlag.ERDF_ERROR;
				mRequestDataMIME = ERequestResponseDataMIME.ERDM_UNKNOW;
				mRequestDataBody = "";
				Console.Write("[ERROR]\n");
				return 0;
			}


			// Searching from the first ']' finds the second bracket pair, which holds the MIME
			// text.
			o = mReceivedString.IndexOf('[', t);
			t = mReceivedString.IndexOf(']', t + 1);
			smime = mReceivedString.Substring(o+1,t-o-1);
			// MIME text not listed below leaves mRequestDataMIME at ERDM_UNKNOW from
			// resetRequestDataInfo, while the body is still stored.
			if(smime == "XML|STREAM"){
				mRequestDataMIME = ERequestResponseDataMIME.ERDM_XML_STREAM;
			}else if(smime == "ZIP|STREAM")
			{
				mRequestDataMIME = ERequestResponseDataMIME.ERDM_ZIP_STREAM;
			}
			else if(smime == "RAW|STREAM")
			{
				mRequestDataMIME = ERequestResponseDataMIME.ERDM_RAW_STREAM;
			}
			else if(smime == "XML|FILE")
			{
				mRequestDataMIME = ERequestResponseDataMIME.ERDM_XML_FILE;
			}
			else if(smime == "ZIP|FILE")
			{
				mRequestDataMIME = ERequestResponseDataMIME.ERDM_ZIP_FILE;
			}
			else if(smime == "RAW|FILE")
			{
				mRequestDataMIME = ERequestResponseDataMIME.ERDM_RAW_FILE;
			}

			mRequestDataBody  = dataStream;

			return 0;
		}

		/// <summary>
		/// Sends whatever the caller set through the setResponseData methods and then resets it;
		/// with flag ERDF_UNKNOW nothing is sent, so the flag must be set again before every call.
		/// </summary>
		public int onResponseData(string pStateId, string pEventId)
		{
			
			if(mResponseDataFlag == ERequestResponseDataFlag.ERDF_OK){

				mContextStatus = EModelContextStatus.EMCS_RESPONSE_BEGIN; 
				// Length counts the string's characters, not the bytes sendMessage produces.
				int dataLength = mResponseDataBody.Length;

				mSendBuf = "";
				// Example: body "abc" with ERDM_XML_STREAM gives
				// "{onResponseData}id&state&event&3[OK][XML|STREAM]abc".
				mSendBuf = "{onResponseData}"+mInstaceId.ToString()+"&"+pStateId + "&" +pEventId + "&";
				mSendBuf += dataLength;
				mSendBuf += "[OK]";
				string str = mSendBuf;

				if(mResponseDataMIME == ERequestResponseDataMIME.ERDM_XML_STREAM)
				{
					str +="[XML|STREAM]";
				}
				else if(mResponseDataMIME == ERequestResponseDataMIME.ERDM_ZIP_STREAM)
				{
					str +="[ZIP|STREAM]";
				}
				else if(mResponseDataMIME == ERequestResponseDataMIME.ERDM_RAW_STREAM)
				{
					str +="[RAW|STREAM]";
				}
				else if(mResponseDataMIME == ERequestResponseDataMIME.ERDM_XML_FILE)
				{
					str +="[XML|FILE]";
				}
				else if(mResponseDataMIME == ERequestResponseDataMIME.ERDM_ZIP_FILE)
				{
					str +="[ZIP|FILE]";
				}
				else if(mResponseDataMIME == ERequestResponseDataMIME.ERDM_RAW_FILE)
				{
					str +="[RAW|FILE]";
				}

				str += mResponseDataBody;
				mContextStatus = EModelContextStatus.EMCS_RESPONSE; 
				sendMessage(str);

				wait(1000,EModelContextStatus.EMCS_RESPONSE_END);
				// The OK branch prints the whole reply, not just its header.
				mReceivedString += "\n";
				Console.Write(mReceivedString);
			}
			else if(mResponseDataFlag == ERequestResponseDataFlag.ERDF_ERROR)
			{	
				mContextStatus = EModelContextStatus.EMCS_RESPONSE_BEGIN; 

				mSendBuf = "";
				// The error message carries length 0 and no body.
				mSendBuf = "{onResponseData}"+mInstaceId.ToString()+"&"+pStateId + "&" +pEventId + "&0[ERROR]" ;
				mContextStatus = EModelContextStatus.EMCS_RESPONSE; 
				sendMessage(mSendBuf);

				wait(1000,EModelContextStatus.EMCS_RESPONSE_END);
				int p = mReceivedString.IndexOf('}');
				string mes = mReceivedString.Substring(0,p+1);
				mes += "\n";
				Console.Write(mes);
			
			}
			else if(mResponseDataFlag == ERequestResponseDataFlag.ERDF_NOTREADY)
			{
				mContextStatus = EModelContextStatus.EMCS_RESPONSE_BEGIN; 
				// NOTREADY sends the body length but not the body itself.
				int dataLength = mResponseDataBody.Length;

				mSendBuf = "";
				mSendBuf = "{onResponseData}"+mInstaceId.ToString()+"&"+pStateId + "&" +pEventId + "&";
				mSendBuf += dataLength;
				mSendBuf += "[NOTREADY]";


				mContextStatus = EModelContextStatus.EMCS_RESPONSE; 
				sendMessage(mSendBuf);
				
				wait(1000,EModelContextStatus.EMCS_RESPONSE_END);
				int p = mReceivedString.IndexOf('}');
				string mes = mReceivedString.Substring(0,p+1);
				mes += "\n";
				Console.Write(mes);
			}


			// Runs on every path, including when nothing was sent.
			resetResponseDataInfo();

			return 0;
		}

		/// <summary>
		/// Sends "{onPostErrorInfo}id&amp;text" and prints the reply header; the warning and
		/// message variants below differ only in the command name, and all three wait for
		/// EMCS_POST_END.
		/// </summary>
		public int onPostErrorInfo(string errorInfo)
		{
			
			mContextStatus = EModelContextStatus.EMCS_POST_BEGIN; 
			

			mSendBuf = "";
			mSendBuf =  "{onPostErrorInfo}"+mInstaceId.ToString()+"&"+errorInfo;
			mContextStatus = EModelContextStatus.EMCS_POST; 
			sendMessage(mSendBuf);

			wait(1000,EModelContextStatus.EMCS_POST_END);
			int p = mReceivedString.IndexOf('}');
			string mes = mReceivedString.Substring(0,p+1);
			mes += "\n";
			Console.Write(mes);
			
			return 0;
		}

		public int onPostWarningInfo(string waringInfo)
		{
			
			mContextStatus = EModelContextStatus.EMCS_POST_BEGIN; 
			

			mSendBuf = "";
			mSendBuf =  "{onPostWarningInfo}"+mInstaceId.ToString()+"&"+waringInfo;
			mContextStatus = EModelContextStatus.EMCS_POST; 
			sendMessage(mSendBuf);

			wait(1000,EModelContextStatus.EMCS_POST_END);
			int p = mReceivedString.IndexOf('}');
			string mes = mReceivedString.Substring(0,p+1);
			mes += "\n";
			Console.Write(mes);
			
			return 0;
		}

		public int onPostMessageInfo(string messageInfo)
		{
			mContextStatus = EModelContextStatus.EMCS_POST_BEGIN; 
			

			mSendBuf = "";
			mSendBuf = "{onPostMessageInfo}"+mInstaceId.ToString()+"&"+messageInfo;
			mContextStatus = EModelContextStatus.EMCS_POST; 
			sendMessage(mSendBuf);

			wait(1000,EModelContextStatus.EMCS_POST_END);
			int p = mReceivedString.IndexOf('}');
			string mes = mReceivedString.Substring(0,p+1);
			mes += "\n";
			Console.Write(mes);
			return 0;
		}

		/// <summary>
		/// mCurrentState is not cleared, so getCurrentDataDirectory keeps using the left state
		/// until the next onEnterState.
		/// </summary>
		public int onLeaveState(string pStateId)
		{
			mContextStatus = EModelContextStatus.EMCS_STATE_LEAVE_BEGIN; 
			

			mSendBuf = "";
			mSendBuf =  "{onLeaveState}"+mInstaceId.ToString()+"&"+pStateId;
			mContextStatus = EModelContextStatus.EMCS_STATE_LEAVE; 
			sendMessage(mSendBuf);
			
			wait(1000,EModelContextStatus.EMCS_STATE_LEAVE_END);
			int p = mReceivedString.IndexOf('}');
			string mes = mReceivedString.Substring(0,p+1);
			mes += "\n";
			Console.Write(mes);

			return 0;
		}

		/// <summary>
		/// The receiving thread returns by itself on "{Finalize Notified}"; after the reply this
		/// method calls Abort on the thread, closes the socket and kills the current process.
		/// </summary>
		public int onFinalize()
		{
			mContextStatus = EModelContextStatus.EMCS_FINALIZE_BEGIN; 
			

			mSendBuf = "";
			mSendBuf = "{onFinalize}"+mInstaceId.ToString();
			mContextStatus = EModelContextStatus.EMCS_FINALIZE; 
			sendMessage(mSendBuf);
			wait(1000,EModelContextStatus.EMCS_FINALIZE_END);
			int p = mReceivedString.IndexOf('}');
			string mes = mReceivedString.Substring(0,p+1);
			mes += "\n";
			Console.Write(mes);

			mThreadId.Abort();
			closeSocket();
			Process p1 = Process.GetCurrentProcess();
			p1.Kill();
			return 0;
		}

		/// <summary>
		/// Returns everything after the first '}' of the reply, e.g. "x.dll" from
		/// "{GetModelAssembly Notified}x.dll"; after a timeout the result is empty.
		/// </summary>
		public string onGetModelAssembly(string pMethodName)
		{
			mContextStatus = EModelContextStatus.EMCS_COMMON_BEGIN; 
			

			mSendBuf = "";
			mSendBuf =  "{onGetModelAssembly}"+mInstaceId.ToString()+"&"+pMethodName;
			mContextStatus = EModelContextStatus.EMCS_COMMON_REQUEST; 
			sendMessage(mSendBuf);
			
			wait(1000,EModelContextStatus.EMCS_COMMON_END);
			int p = mReceivedString.IndexOf('}');
			string mes = mReceivedString.Substring(0,p+1);
			string asmFile = mReceivedString.Substring(p+1,mReceivedString.Length-p-1); ;
			mes += "\n";
			Console.Write(mes);
			Console.WriteLine("ModelAssembly: " + asmFile);
			
			return asmFile;
		}


		/// <summary>
		/// Meaningful after onRequestData; resetRequestDataInfo does not touch the body, which only
		/// onRequestData overwrites.
		/// </summary>
		public ERequestResponseDataFlag getRequestDataFlag()
		{
			return mRequestDataFlag;
		}

		public ERequestResponseDataMIME getRequestDataMIME()
		{
			return mRequestDataMIME;
		}

		public string getRequestDataBody()
		{
			return mRequestDataBody;
		}

		/// <summary>
		/// Flag, MIME and body must be set before onResponseData and last for that one call only.
		/// </summary>
		public void setResponseDataFlag(ERequestResponseDataFlag pFlag)
		{
			mResponseDataFlag = pFlag;
		}

		public void setResponseDataMIME(ERequestResponseDataMIME pMIME)
		{
			mResponseDataMIME = pMIME;
		}

		public void setResponseDataBody(string pDataBody)
		{
			mResponseDataBody = pDataBody;
		}

		public ERequestResponseDataFlag getResponseDataFlag()
		{
			return mResponseDataFlag;
		}

		public ERequestResponseDataMIME getResponseDataMIME()
		{
			return mResponseDataMIME;
		}

		public string getResponseDataBody()
		{
			return mResponseDataBody;
		}

		/// <summary>
		/// Reads the volatile status that the receiving thread updates, so it can change between
		/// calls.
		/// </summary>
		public EModelContextStatus getCurrentStatus()
		{
			return mContextStatus;
		}

		/// <summary>
		/// Builds instance\state\event\ and creates each missing level, e.g. "D:\inst\" with state
		/// "S1" and event "E2" gives "D:\inst\S1\E2\".
		/// </summary>
		public  string getCurrentDataDirectory()
		{
			string instanceDir = getModelInstanceDirectory();
			if(!System.IO.Directory.Exists(instanceDir))
			{
				System.IO.Directory.CreateDirectory(instanceDir);
			}
			string statePath = this.getCurrentRunningState() + "\\";
			string eventPath = this.getCurrentRunningEvent() + "\\";

			string stateDir = instanceDir + statePath;
			if(!System.IO.Directory.Exists(stateDir))
			{
				System.IO.Directory.CreateDirectory(stateDir);
			}
			string currentDir = stateDir + eventPath;
			if(!System.IO.Directory.Exists(currentDir))
			{
				System.IO.Directory.CreateDirectory(currentDir);
			}
			return currentDir;
		}

		/// <summary>
		/// Appends one trailing backslash and stores it in the field, so repeated calls add no
		/// more; an empty string stays empty because LastIndexOf returns -1, which equals Length-1.
		/// </summary>
		public string getMappingLibraryDirectory()
		{
			
			if(mMappingLibDir.LastIndexOf('\\') != mMappingLibDir.Length-1)
			{
				mMappingLibDir += "\\";
			}
			return mMappingLibDir;
		}
		
		/// <summary>
		/// Same rule for the instance directory, e.g. "inst" becomes "inst\".
		/// </summary>
		public string getModelInstanceDirectory()
		{
			if(mInstanceDir.LastIndexOf('\\') != mInstanceDir.Length-1)
			{
				mInstanceDir += "\\";
			}
			return mInstanceDir;
		}

		public string getCurrentRunningState()
		{
			return mCurrentState;
		}

		public string getCurrentRunningEvent()
		{
			return mCurrentEvent;
		}

		/// <summary>
		/// Writes cmd and then "exit" to the standard input of a hidden cmd.exe and waits for the
		/// shell to exit; true means only that this finished without an exception, not that cmd
		/// succeeded.
		/// </summary>
		public bool startANewProcess(string cmd,string workingPath)
		{
			try
			{
				Process p = new Process();
				p.StartInfo.FileName = "cmd.exe";
				// Trailing backslashes, as in paths from getCurrentDataDirectory, are trimmed from
				// the working directory.
				p.StartInfo.WorkingDirectory = workingPath.TrimEnd('\\');
				p.StartInfo.UseShellExecute = false;
				p.StartInfo.RedirectStandardInput = true;
				p.StartInfo.RedirectStandardOutput = false;
				p.StartInfo.RedirectStandardError = false;
				p.StartInfo.CreateNoWindow = true;
				p.Start();
				p.StandardInput.WriteLine(cmd);
				p.StandardInput.WriteLine("exit");
				p.StandardInput.Flush();
				p.WaitForExit();
				p.Close();
				return true;
			}catch(Exception e)
			{
				return false;
			}
		}

		/// <summary>
		/// Only the init message carries the script file, so this must be called before
		/// onInitialize.
		/// </summary>
		public void setModelInstanceDebugScript(string pScriptFile)
		{
			mDebugScriptFile = pScriptFile;
		}

	/// <summary>
	/// mHost must be an IP address literal, not a host name; IPAddress.Parse runs outside the try,
	/// so a bad host throws out of onInitialize instead of returning -1.
	/// </summary>
	private	int bindSocket()
		{
			IPAddress ipAddress = IPAddress.Parse(mHost);
			IPEndPoint ipe = new IPEndPoint(ipAddress, mPort);
			mClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				mClientSocket.Connect(ipe);
			}
			catch (Exception ex)
			{
				return -1;
			}
			return 0;
		}
		
	/// <summary>
	/// Appends a NUL terminator and encodes with Encoding.Default, so the container must decode
	/// with the same encoding.
	/// </summary>
	private	int sendMessage(string pMessage)
		{

			pMessage = pMessage + '\0';
			byte[] btPrepare = Encoding.Default.GetBytes(pMessage);
			try
			{
				mClientSocket.Send(btPrepare, btPrepare.Length, SocketFlags.None);
			}
			catch (Exception ex)
			{
				//连接已断: 关闭之, 接收线程随之结束, 等待回应的调用不再等待
				closeSocket();
				return -1;
			}
			return 0;
		}

	/// <summary>
	/// Appends the decoded reply to pMessage; returns -1 when the peer closes (zero bytes received)
	/// or on any socket error, which ends the receiving thread.
	/// </summary>
	private	int receiveMessage(ref string pMessage)
		{
			byte[] btPrepare = new byte[4096];
			MemoryStream received = new MemoryStream();

			try
			{
				//回应没有结束标记: 其余部分在100毫秒内接着到达的, 都属于这个回应
				do
				{
					int nrecBytes = mClientSocket.Receive(btPrepare, btPrepare.Length, SocketFlags.None);
					if (nrecBytes == 0)
					{
						return -1;
					}
					received.Write(btPrepare, 0, nrecBytes);
				} while (mClientSocket.Poll(100000, SelectMode.SelectRead) && mClientSocket.Available > 0);
				pMessage = pMessage + Encoding.Default.GetString(received.ToArray());
			}
			catch (Exception ex)
			{
				return -1;
			}
			return 0;
		}

		
		private void closeSocket()
		{
			mClientSocket.Close();
		}
		
		/// <summary>
		/// Polls the shared status every 10 ms until it equals pStatus, the receiving thread dies,
		/// or the deadline passes; callers pass 1000, which AddSeconds treats as seconds.
		/// </summary>
		private void wait(int seconds,EModelContextStatus pStatus)
		{
			DateTime deadline = DateTime.UtcNow.AddSeconds(seconds);
			while (mThreadId.IsAlive && DateTime.UtcNow < deadline)
			{
				if(mContextStatus == pStatus)
				{
					return;
				}
				Thread.Sleep(10);
			}
			if(mContextStatus != pStatus)
			{
				//没有回应: 之前收到的不是本次的回应
				mReceivedString = "";
			}
		}
		
		/// <summary>
		/// Called only by the receiving thread.
		/// </summary>
		private void setCurrentContextStatus(EModelContextStatus pStatus)
		{
			mContextStatus = pStatus;
		}
		
		private void setCurrentReceivedInfo(string pInfo)
		{
			mReceivedString = pInfo;
		}

		private void resetRequestDataInfo()
		{
			mRequestDataFlag = ERequestResponseDataFlag.ERDF_UNKNOW;
			mRequestDataMIME = ERequestResponseDataMIME.ERDM_UNKNOW;
		}

		private void resetResponseDataInfo()
		{
			mResponseDataFlag = ERequestResponseDataFlag.ERDF_UNKNOW;
			mResponseDataMIME = ERequestResponseDataMIME.ERDM_UNKNOW;
			mResponseDataBody = "";
		}

		//子线程：
		private static void ThreadMain(object pContext)
		{
			// Reads replies in a loop, storing each one and setting the END status that matches
			// its header.
			ModelServiceContext context = (ModelServiceContext)pContext;
			while(true)
			{
				string bufferstring = "";
				int rt = context.receiveMessage(ref bufferstring);
				if (rt >= 0)
				{
					// The reply is stored before the status is set, so a caller woken by the END
					// status already sees this reply.
					context.setCurrentReceivedInfo(bufferstring);
					int p = bufferstring.IndexOf('}');
					string mes = bufferstring.Substring(0,p+1);
					// mes is the reply up to and including the first '}'; a header matching none
					// of these leaves the status unchanged and the caller keeps waiting.
					if(mes == "{Initialized}"){
						context.setCurrentContextStatus(EModelContextStatus.EMCS_INIT_END);
					}
					else if(mes == "{Enter State Notified}"){
						context.setCurrentContextStatus(EModelContextStatus.EMCS_STATE_ENTER_END);
					}
					else if(mes == "{Fire Event Notified}"){
						context.setCurrentContextStatus(EModelContextStatus.EMCS_EVENT_END);
					}
					else if(mes == "{Request Data Notified}"){
						context.setCurrentContextStatus(EModelContextStatus.EMCS_REQUEST_END);
					}
					else if(mes == "{Response Data Notified}"){
						// Both response headers end the response wait.
						context.setCurrentContextStatus(EModelContextStatus.EMCS_RESPONSE_END);
					}
					else if(mes == "{Response Data Received}"){
						context.setCurrentContextStatus(EModelContextStatus.EMCS_RESPONSE_END);
					}
					else if(mes == "{Post Error Info Notified}"){
						// All three post replies map to the same END value.
						context.setCurrentContextStatus(EModelContextStatus.EMCS_POST_END);
					}
					else if(mes == "{Post Warning Info Notified}"){
						context.setCurrentContextStatus(EModelContextStatus.EMCS_POST_END);
					}
					else if(mes == "{Post Message Info Notified}"){
						context.setCurrentContextStatus(EModelContextStatus.EMCS_POST_END);
					}
					else if(mes == "{Leave State Notified}"){
						context.setCurrentContextStatus(EModelContextStatus.EMCS_STATE_LEAVE_END);
					}
					else if(mes == "{Finalize Notified}"){
						context.setCurrentContextStatus(EModelContextStatus.EMCS_FINALIZE_END);
						// Returning ends the thread, which also stops wait from polling.
						return;
					}
					else if(mes == "{GetModelAssembly Notified}"){
						context.setCurrentContextStatus(EModelContextStatus.EMCS_COMMON_END);
					}


					// A "{kill}" header from the container terminates this process.
					if(mes=="{kill}")
					{
						Process p1 = Process.GetCurrentProcess();
						p1.Kill();
					}
					// Each received message is followed by a one-second pause before the next
					// read.
					Thread.Sleep(1000);
				}
				else
				{
					//连接已断
					return;
				}
			}
		}
	}
}
