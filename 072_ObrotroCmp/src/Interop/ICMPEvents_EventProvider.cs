namespace Obrotro.Cmp.Interop
{
		/* Implementation of connection point interface 'ICMPEvents_Event'. Use this class to register and unregister .NET delegates to receive COM events. */		
		internal class ICMPEvents_EventProvider : ICMPEvents_Event, System.IDisposable
		{			
			/* Dynamic list of delegates. Modify this list to add and remove delegates. */
			private System.Collections.ArrayList			m_aEventSinkHelpers = null;

			/* 'ICMPEvents' interface connection point. */			
			private System.Runtime.InteropServices.ComTypes.IConnectionPoint		m_ConnectionPoint;

			/* Connection point container owning 'ICMPEvents' connection point. */
			private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer	m_ConnectionPointContainer;

			/* Constructor. */
			public ICMPEvents_EventProvider(object pObject)
			{
				// The cast throws InvalidCastException if the object does not implement
				// IConnectionPointContainer. No connection point is looked up here; that waits
				// until the first handler is added.
				m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)pObject;
			}

			/* Activates the connection point. */
			private void Init()
			{
				/* Local. */
				System.Runtime.InteropServices.ComTypes.IConnectionPoint pConnPoint = null;

				/* Find interface connection point. */
				System.Guid guid = new System.Guid(new byte[] { 0xa9, 0x98, 0x67, 0xe4, 0x13, 0x06, 0x97, 0x41, 0xa0, 0x11, 0xb5, 0x62, 0x4e, 0xe6, 0x81, 0xfe});
				// The Guid is the IID of the ICMPEvents source interface. A failing HRESULT comes
				// back as an exception, and then m_ConnectionPoint stays null and no list is
				// allocated.
				m_ConnectionPointContainer.FindConnectionPoint(ref guid, out pConnPoint);
				// m_ConnectionPoint is assigned before the list exists. Callers hold the lock, so
				// no other add or remove sees the pair half set.
				m_ConnectionPoint = pConnPoint;

				/* Allocate event sink container. */
				m_aEventSinkHelpers = new System.Collections.ArrayList();
			}

			/* Deactivates the connection point. */
			public void Dispose()
			{
				/* Unadvise all delegates in container. */
				DoDispose();
				// Cleanup has just run, so the finalizer is suppressed to keep it from running
				// DoDispose a second time.
				System.GC.SuppressFinalize(this);
			}

			/* Destructor. */
			~ICMPEvents_EventProvider()
			{
				/* Unadvise all delegates in container. */
				DoDispose();
			}

			/* Actually does the cleanup. */
			private	void DoDispose()
			{
				// Takes the same lock as every add and remove, so cleanup does not run while a
				// handler is being advised or unadvised on another thread.
				lock(this)
				{
					// Exceptions are swallowed because DoDispose also runs from the finalizer,
					// where an escaping exception would end the process.
					try
					{
						/* Unadvise all delegate in container. */
						if(null != m_ConnectionPoint)
						{
							// Every cookie still in the list is unadvised before the connection
							// point itself is released, because Unadvise needs the connection
							// point to still be usable.
							int nCount = m_aEventSinkHelpers.Count;
							for(int i=0; i<nCount; i++)
							{
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];
								// Each helper was advised separately, so each needs its own
								// Unadvise with its own cookie.
								m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);
							}

							// ReleaseComObject drops the runtime wrapper's reference to the
							// connection point. If no handler was ever added, m_ConnectionPoint is
							// null and this block is skipped.
							System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
						}
					}
					catch(System.Exception)
					{
					}
				}
			}

			/* Event source support for event 'AppBackground'. */
		    public event ICMPEvents_AppBackgroundEventHandler AppBackground
			{
				add
				{
					// The same lock guards the null test, Init, Advise and the list add, so two
					// threads adding at once cannot both call Init or interleave list changes.
					lock(this)
					{
						// Lazy start: the connection point is looked up on the first add, and
						// again after the last remove has released it.
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'AppBackground'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						// Every add makes its own sink helper and its own COM connection, so
						// adding the same delegate twice gives two cookies and two calls per
						// event. Advise runs before the helper is put in the list, so if Advise
						// throws, the list is left as it was.
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						// Only this event's delegate field is set on the helper. remove relies on
						// that: it checks only this field, so a helper made for another event is
						// never matched here.
						SinkHelper.m_AppBackgroundDelegate = value;
					    // The helper is kept in the list so remove can find it by delegate and
					    // DoDispose can unadvise it by cookie.
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // Removal works across all 24 events: it scans the shared list for the helper
			    // whose AppBackground field equals value.
			    remove
				{
					lock(this)
					{
						// The list is null before the first add and after the last remove, and
						// removing then does nothing. Removing a delegate that was never added
						// also does nothing.
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							// nSize is read once before the loop. The loop only works because it
							// stops right after the one RemoveAt. Without the break, the shifted
							// list would be indexed past its new end on the last pass.
							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_AppBackgroundDelegate && SinkHelper.m_AppBackgroundDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'AppForeground'. */
		    public event ICMPEvents_AppForegroundEventHandler AppForeground
			{
				// Same scheme as AppBackground: one helper, one Advise and one cookie for each
				// added handler.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'AppForeground'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						// A throw here leaves the list and the other subscriptions as they were.
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_AppForegroundDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // Removes only the first helper whose AppForeground field equals value. When it
			    // was the last helper of any event, the connection point is released.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_AppForegroundDelegate && SinkHelper.m_AppForegroundDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'AudioCaptured'. */
		    public event ICMPEvents_AudioCapturedEventHandler AudioCaptured
			{
				// Each added AudioCaptured handler becomes its own advised sink helper in the
				// shared list.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'AudioCaptured'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						// The helper carries only this delegate, so the AudioCaptured remove below
						// can pick it out.
						SinkHelper.m_AudioCapturedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // Removing the last remaining helper, whatever its event, releases the connection
			    // point for every event.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_AudioCapturedDelegate && SinkHelper.m_AudioCapturedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'ButtonPressed'. */
		    public event ICMPEvents_ButtonPressedEventHandler ButtonPressed
			{
				// Each added ButtonPressed handler is advised as its own sink helper with its own
				// cookie.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'ButtonPressed'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_ButtonPressedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // Matching is by Delegate.Equals on the ButtonPressed field only, and the loop
			    // stops after the first match.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_ButtonPressedDelegate && SinkHelper.m_ButtonPressedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'ButtonTargetChanged'. */
		    public event ICMPEvents_ButtonTargetChangedEventHandler ButtonTargetChanged
			{
				// Adding ButtonTargetChanged starts the connection through Init if no handler of
				// any event is attached.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'ButtonTargetChanged'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_ButtonTargetChangedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // A ButtonTargetChanged delegate added twice needs two removes, one for each
			    // cookie.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_ButtonTargetChangedDelegate && SinkHelper.m_ButtonTargetChangedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'CameraPictureRemoved'. */
		    public event ICMPEvents_CameraPictureRemovedEventHandler CameraPictureRemoved
			{
				// One Advise per added handler, so N handlers of CameraPictureRemoved mean N calls
				// per event.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'CameraPictureRemoved'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_CameraPictureRemovedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // Removes the first matching CameraPictureRemoved helper and unadvises its cookie.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_CameraPictureRemovedDelegate && SinkHelper.m_CameraPictureRemovedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'CaptureMediaRemoved'. */
		    public event ICMPEvents_CaptureMediaRemovedEventHandler CaptureMediaRemoved
			{
				// The cookie from Advise is kept on the helper so the later remove or dispose can
				// unadvise it.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'CaptureMediaRemoved'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_CaptureMediaRemovedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // An unmatched CaptureMediaRemoved delegate leaves the list and connection
			    // unchanged.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_CaptureMediaRemovedDelegate && SinkHelper.m_CaptureMediaRemovedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'ChannelStateChanged'. */
		    public event ICMPEvents_ChannelStateChangedEventHandler ChannelStateChanged
			{
				// Shares the connection point and helper list with every other event of this
				// provider.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'ChannelStateChanged'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_ChannelStateChangedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // When this was the last helper in the list, both the connection point and the
			    // list are dropped.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_ChannelStateChangedDelegate && SinkHelper.m_ChannelStateChangedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'ControlStateChanged'. */
		    public event ICMPEvents_ControlStateChangedEventHandler ControlStateChanged
			{
				// Advise comes before the list add, so a failed Advise adds nothing.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'ControlStateChanged'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_ControlStateChangedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // Only the ControlStateChanged field is compared, so helpers for other events are
			    // skipped.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_ControlStateChangedDelegate && SinkHelper.m_ControlStateChangedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'DisplaySettingsChanged'. */
		    public event ICMPEvents_DisplaySettingsChangedEventHandler DisplaySettingsChanged
			{
				// One sink helper and one COM connection per added DisplaySettingsChanged handler.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'DisplaySettingsChanged'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_DisplaySettingsChangedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // The first helper whose DisplaySettingsChanged delegate equals value is removed,
			    // then its cookie is unadvised.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_DisplaySettingsChangedDelegate && SinkHelper.m_DisplaySettingsChangedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'EventFilterChanged'. */
		    public event ICMPEvents_EventFilterChangedEventHandler EventFilterChanged
			{
				// Init runs only while m_ConnectionPoint is null, that is, before the first add or
				// after the last remove.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'EventFilterChanged'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_EventFilterChangedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // Removing from an empty provider does nothing, because the list is null then.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_EventFilterChangedDelegate && SinkHelper.m_EventFilterChangedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'ForegroundAppChanged'. */
		    public event ICMPEvents_ForegroundAppChangedEventHandler ForegroundAppChanged
			{
				// Each ForegroundAppChanged handler gets its own cookie, which is stored on its
				// helper.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'ForegroundAppChanged'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_ForegroundAppChangedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // The loop ends at the first match, so duplicate subscriptions are removed one per
			    // call.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_ForegroundAppChangedDelegate && SinkHelper.m_ForegroundAppChangedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'KeyboardStateChanged'. */
		    public event ICMPEvents_KeyboardStateChangedEventHandler KeyboardStateChanged
			{
				// Adding a KeyboardStateChanged handler advises a new sink even if an equal
				// delegate is already attached.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'KeyboardStateChanged'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_KeyboardStateChangedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // Unadvise runs after RemoveAt, so if it throws, the helper is already gone from
			    // the list.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_KeyboardStateChangedDelegate && SinkHelper.m_KeyboardStateChangedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'OrientationChanged'. */
		    public event ICMPEvents_OrientationChangedEventHandler OrientationChanged
			{
				// The lock covers lazy Init and Advise together for OrientationChanged.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'OrientationChanged'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_OrientationChangedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // Releasing happens only when the count taken before removal was 1 or less.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_OrientationChangedDelegate && SinkHelper.m_OrientationChangedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'PhoneCallStarted'. */
		    public event ICMPEvents_PhoneCallStartedEventHandler PhoneCallStarted
			{
				// Every PhoneCallStarted subscription is its own connection, identified by its
				// cookie.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'PhoneCallStarted'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_PhoneCallStartedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // Matches PhoneCallStarted delegates with Delegate.Equals, by target and method.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_PhoneCallStartedDelegate && SinkHelper.m_PhoneCallStartedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'PickerControlStateChanged'. */
		    public event ICMPEvents_PickerControlStateChangedEventHandler PickerControlStateChanged
			{
				// The helper holds only the PickerControlStateChanged delegate, which is what
				// remove tests.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'PickerControlStateChanged'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_PickerControlStateChangedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // The first equal PickerControlStateChanged helper is removed. After the last
			    // helper overall, the connection is released.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_PickerControlStateChangedDelegate && SinkHelper.m_PickerControlStateChangedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'PictureCaptured'. */
		    public event ICMPEvents_PictureCapturedEventHandler PictureCaptured
			{
				// Each added PictureCaptured handler costs one Advise and one list entry.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'PictureCaptured'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_PictureCapturedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // A null PictureCaptured field never matches, so helpers for other events are
			    // passed over.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_PictureCapturedDelegate && SinkHelper.m_PictureCapturedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'PictureTaken'. */
		    public event ICMPEvents_PictureTakenEventHandler PictureTaken
			{
				// The helper goes into the list only after Advise has returned its cookie.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'PictureTaken'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_PictureTakenDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // Removing PictureTaken when the list holds only this helper also releases the
			    // connection point.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_PictureTakenDelegate && SinkHelper.m_PictureTakenDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'ScrollModeChanged'. */
		    public event ICMPEvents_ScrollModeChangedEventHandler ScrollModeChanged
			{
				// A first ScrollModeChanged add after the last remove looks up the connection
				// point again through Init.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'ScrollModeChanged'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_ScrollModeChangedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // Stops at the first equal ScrollModeChanged delegate, because the stored size is
			    // stale after RemoveAt.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_ScrollModeChangedDelegate && SinkHelper.m_ScrollModeChangedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'SessionStateChanged'. */
		    public event ICMPEvents_SessionStateChangedEventHandler SessionStateChanged
			{
				// Each added SessionStateChanged handler is a separate sink with its own cookie.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'SessionStateChanged'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_SessionStateChangedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // A SessionStateChanged delegate that was never added matches nothing, and nothing
			    // changes.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_SessionStateChangedDelegate && SinkHelper.m_SessionStateChangedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'SMSStarted'. */
		    public event ICMPEvents_SMSStartedEventHandler SMSStarted
			{
				// One connection per added SMSStarted handler, advised under the lock.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'SMSStarted'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_SMSStartedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // The cookie stored at add time is what unadvises this SMSStarted subscription.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_SMSStartedDelegate && SinkHelper.m_SMSStartedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'SupportedOrientationsChanged'. */
		    public event ICMPEvents_SupportedOrientationsChangedEventHandler SupportedOrientationsChanged
			{
				// The shared connection point serves SupportedOrientationsChanged along with every
				// other event.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'SupportedOrientationsChanged'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_SupportedOrientationsChangedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // Removing the last helper of any kind drops both the connection point and the
			    // list.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_SupportedOrientationsChangedDelegate && SinkHelper.m_SupportedOrientationsChangedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'UserNotified'. */
		    public event ICMPEvents_UserNotifiedEventHandler UserNotified
			{
				// A UserNotified delegate added twice is advised twice and called twice per event.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'UserNotified'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_UserNotifiedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // Each call removes at most one matching UserNotified helper.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_UserNotifiedDelegate && SinkHelper.m_UserNotifiedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'VideoCaptured'. */
		    public event ICMPEvents_VideoCapturedEventHandler VideoCaptured
			{
				// If Advise fails for VideoCaptured, nothing is added to the list.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'VideoCaptured'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_VideoCapturedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // Only the VideoCaptured field is checked for equality with value.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_VideoCapturedDelegate && SinkHelper.m_VideoCapturedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'ViewportChanged'. */
		    public event ICMPEvents_ViewportChangedEventHandler ViewportChanged
			{
				// Each added ViewportChanged handler is kept as its own advised helper in the
				// shared list.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'ViewportChanged'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_ViewportChangedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // After removing the final helper, the next add of any event calls Init again.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_ViewportChangedDelegate && SinkHelper.m_ViewportChangedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}

			/* Event source support for event 'ViewportOriginChanged'. */
		    public event ICMPEvents_ViewportOriginChangedEventHandler ViewportOriginChanged
			{
				// Each added ViewportOriginChanged handler gets its own sink helper and cookie.
				add
				{
					lock(this)
					{
						if(m_ConnectionPoint == null)
							Init();

						/* Advise connection point to call delegate for event 'ViewportOriginChanged'. */
						ICMPEvents_SinkHelper SinkHelper = new ICMPEvents_SinkHelper();
						int nCookie = 0;
						m_ConnectionPoint.Advise(SinkHelper, out nCookie);

						/* Add newly connected sink helper to list of sink helpers. */
						SinkHelper.m_dwCookie = nCookie;						
						SinkHelper.m_ViewportOriginChangedDelegate = value;
					    m_aEventSinkHelpers.Add(SinkHelper);
					}
				}
			    // Removes the first ViewportOriginChanged helper equal to value and unadvises it.
			    // After the last helper overall, the connection point is released.
			    remove
				{
					lock(this)
					{
						if(null != m_aEventSinkHelpers)
						{
							/* Get size of container. */
							int nSize = m_aEventSinkHelpers.Count;

							for(int i=0; i<nSize; i++)
							{
								/* Get sink helper. */
								ICMPEvents_SinkHelper SinkHelper = (ICMPEvents_SinkHelper)m_aEventSinkHelpers[i];

								/* Check if sink helper is associated with delegate. */
								if(null != SinkHelper.m_ViewportOriginChangedDelegate && SinkHelper.m_ViewportOriginChangedDelegate.Equals(value))
								{
									/* Remove sink helper from container. */
									m_aEventSinkHelpers.RemoveAt(i);

									/* Unadvise sink. */
									m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

									/* Is container empty? */
									if(nSize <= 1)
									{
										/* Release connection point. */
										System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);

										/* Delete reference to connection point. */
										m_ConnectionPoint = null;

										/* Delete container. */
										m_aEventSinkHelpers = null;
									}

									/* Break from loop. */
									break;
								}
							}
						}
					}
				}
			}
		} // Obrotro.Cmp.Interop.ICMPEvents_EventProvider
}
