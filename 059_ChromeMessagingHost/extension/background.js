// EVVIVIO extension: answers the robots' requests ({"function": ..., "tabId": ..., ...}, built by
// 057's HostExchangeData functions) that come through the native host 059 (stdin/stdout) or the
// web host 045 (ws://127.0.0.1:5176/). Each request gets exactly one reply, {"message": ...}.
const NATIVE_HOST = 'com.evvivio.chromemessaginghost';
const WEB_HOST = 'ws://127.0.0.1:5176/';
const VERSION = chrome.runtime.getManifest().version;
const SPINNER = 'data:image/gif;base64,';

const sleep = (ms) => new Promise((r) => setTimeout(r, ms));
const errorText = (e) => String((e && e.message) || e);
// A frame's answer, as the robots unwrap it.
const wrap = (frameId, response) => ({ message: { frameId, response } });
// The robot escapes backslashes (and quotes in URLs) as for a quoted script string.
const unescape = (s) => String(s ?? '').replace(/\\(.)/g, '$1');

async function activeTab() {
  const [tab] = await chrome.tabs.query({ active: true, lastFocusedWindow: true });
  return tab ?? (await chrome.tabs.query({ active: true }))[0];
}

async function poll(fn, ms, every = 100) {
  const end = Date.now() + ms;
  for (;;) {
    const v = await fn().catch(() => undefined);
    if (v || Date.now() >= end) return v;
    await sleep(every);
  }
}

// Resolves when the tab next finishes loading (true) or after ms (false); armed before the
// navigation starts, so the old page's "complete" does not count.
function nextLoad(tabId, ms) {
  return new Promise((resolve) => {
    const done = (v) => {
      chrome.tabs.onUpdated.removeListener(listener);
      clearTimeout(timer);
      resolve(v);
    };
    const listener = (id, info) => id === tabId && info.status === 'complete' && done(true);
    const timer = setTimeout(() => done(false), ms);
    chrome.tabs.onUpdated.addListener(listener);
  });
}

async function navigation(r, tabId, start) {
  const loaded = nextLoad(tabId, r.TimeoutMs || 15000);
  await start();
  return (await loaded) ? 'complete' : 'The page did not load in time.';
}

// Runs page.js's evv[method](...args) in the given frames (all frames when frameIds is null);
// one {frameId, v} or {frameId, e} per frame.
async function inFrames(tabId, frameIds, method, args) {
  const target = frameIds ? { tabId, frameIds } : { tabId, allFrames: true };
  await chrome.scripting.executeScript({ target, files: ['page.js'] });
  const results = await chrome.scripting.executeScript({
    target,
    args: [method, args],
    func: (m, a) => {
      try {
        return { v: self.evv[m](...a) };
      } catch (e) {
        return { e: String((e && e.message) || e) };
      }
    },
  });
  return results.map((x) => ({ frameId: x.frameId, ...(x.result ?? { e: 'No result.' }) }));
}

async function inFrame(tabId, frameId, method, ...args) {
  const [x] = await inFrames(tabId, [frameId || 0], method, args);
  if (x.e !== undefined) throw new Error(x.e);
  return x.v;
}

// Runs fn(...args) in the page's own world (for robot-given JavaScript).
async function inPage(tabId, frameIds, func, args) {
  const target = frameIds ? { tabId, frameIds } : { tabId, allFrames: true };
  return chrome.scripting.executeScript({ target, world: 'MAIN', func, args });
}

async function elementCall(r, tabId, method, ...args) {
  try {
    return wrap(r.frameId || 0, await inFrame(tabId, r.frameId, method, r.elementId, ...args));
  } catch (e) {
    return wrap(r.frameId || 0, errorText(e));
  }
}

// The page's own history.go: the tabs API skips entries the page made without a user gesture.
async function historyStep(tabId, step) {
  try {
    await inPage(tabId, [0], (n) => history.go(n), [step]);
  } catch {
    await (step < 0 ? chrome.tabs.goBack(tabId) : chrome.tabs.goForward(tabId));
  }
}

async function findIn(tabId, r, all) {
  if (r.searchBy === 'JS') {
    await inPage(tabId, null, (code) => {
      try {
        const found = (0, eval)(code);
        const list = found == null ? [] : found instanceof Element ? [found] : [...found];
        list.forEach((e) => e instanceof Element && e.setAttribute('data-evvivio-found', ''));
      } catch (e) {
        // Nothing is marked; the frame answers "not found".
      }
    }, [r.path]);
  }
  return inFrames(tabId, null, 'find', [r.path, r.searchBy, all]);
}

async function framesLoaded(tabId) {
  try {
    const frames = await inFrames(tabId, null, 'readyState', []);
    return frames.map((f) => ({ message: { frameId: f.frameId, response: f.v === 'complete' ? 'complete' : f.e ?? f.v } }));
  } catch (e) {
    // Pages the extension may not script (data:, chrome:) report the tab's own state.
    const tab = await chrome.tabs.get(tabId);
    return [{ message: { frameId: 0, response: tab.status === 'complete' ? 'complete' : tab.status } }];
  }
}

// Recorder clicks, focus changes and typed text, taken in order by checkForEvent.
const caughtEvents = [];
let catchingEvents = false;

async function catchEverywhere(on) {
  for (const tab of await chrome.tabs.query({})) {
    await inFrames(tab.id, null, 'catchEvents', [on]).catch(() => {});
  }
}

const handlers = {
  ping: async () => ({ message: 'pong' }),
  checkVersion: async () => ({ message: { version: VERSION } }),
  getActiveInfo: async () => {
    const tab = await activeTab();
    return { tabId: tab?.id ?? -1, windowId: tab?.windowId, message: { url: tab?.url, title: tab?.title } };
  },
  createWindow: async () => {
    const win = await chrome.windows.create({ focused: true });
    return { tabId: win.tabs[0].id, message: 'complete' };
  },
  getURL: async (r, tabId) => ({ message: { url: (await chrome.tabs.get(tabId)).url } }),
  navigate: async (r, tabId) => ({ message: await navigation(r, tabId, () => chrome.tabs.update(tabId, { url: unescape(r.url) })) }),
  goBack: async (r, tabId) => wrap(0, await navigation(r, tabId, () => historyStep(tabId, -1))),
  goForward: async (r, tabId) => wrap(0, await navigation(r, tabId, () => historyStep(tabId, 1))),
  refreshPage: async (r, tabId) => ({ message: await navigation(r, tabId, () => chrome.tabs.reload(tabId)) }),
  checkUrl: async (r, tabId) => wrap(0, (await poll(async () => (await chrome.tabs.get(tabId)).status === 'complete', r.TimeoutMs || 15000)) ? 'complete' : 'loading'),
  waitLoad: async (r, tabId) => {
    const ms = r.TimeoutMs || 15000;
    const done = r.frameId
      ? await poll(async () => (await inFrame(tabId, r.frameId, 'readyState')) === 'complete', ms)
      : await poll(async () => (await chrome.tabs.get(tabId)).status === 'complete', ms);
    return { ...wrap(r.frameId || 0, done ? 'complete' : 'loading'), version: VERSION };
  },
  waitAllFrames: async (r, tabId) => {
    let frames;
    await poll(async () => (frames = await framesLoaded(tabId)).every((f) => f.message.response === 'complete'), r.timeout_ms || 15000, 200);
    return { message: frames, version: VERSION };
  },
  close: async (r, tabId) => {
    await chrome.tabs.remove(tabId);
    return { message: 'complete' };
  },
  executeJSCode: async (r, tabId) => {
    const [x] = await inPage(tabId, [r.frameId || 0], (code) => {
      try {
        const v = (0, eval)(code);
        return { haveError: false, text: v === undefined || v === null ? '' : typeof v === 'string' ? v : JSON.stringify(v) };
      } catch (e) {
        return { haveError: true, text: String((e && e.message) || e) };
      }
    }, [String(r.code ?? '').replace(/\\\\/g, '\\')]);
    return wrap(r.frameId || 0, x.result);
  },
  getHTML: async (r, tabId) => {
    const html = await inFrame(tabId, r.frameId, 'html');
    return { message: { frameId: r.frameId || 0, html, response: { html } } };
  },
  getFramesHtml: async (r, tabId) => {
    const frames = (await inFrames(tabId, null, 'html', [])).filter((f) => f.e === undefined);
    const ids = Object.fromEntries(frames.map((f, i) => [String(i), f.frameId]));
    const html = frames.map((f) => f.v);
    return { message: { frameId: ids, totalFramesCount: frames.length, frames: html, response: { frames: html } } };
  },
  findElement: async (r, tabId) => {
    let hit;
    let error;
    await poll(async () => {
      const frames = await findIn(tabId, r, false);
      hit = frames.find((f) => f.e === undefined && f.v !== -1);
      error = frames.find((f) => f.e !== undefined)?.e;
      return hit;
    }, r.timeout_ms || 0, 200);
    if (hit) return { message: { frameId: hit.frameId, elementId: hit.v } };
    return { message: error ?? -1 };
  },
  findElements: async (r, tabId) => {
    let frames = [];
    await poll(async () => (frames = await findIn(tabId, r, true)).some((f) => f.v !== undefined && f.v !== '-1'), r.timeout_ms || 0, 200);
    return { message: frames.map((f) => ({ message: { frameId: f.frameId, response: f.e ?? f.v } })) };
  },
  getTabIdByTabHeader: async (r) => {
    const tabs = await chrome.tabs.query({});
    const tab = tabs.find((t) => t.title === r.tabHeader) ?? tabs.find((t) => (t.title ?? '').includes(r.tabHeader));
    return { message: tab?.id ?? -1 };
  },
  getTabIdByTabUrl: async (r) => {
    const tabs = await chrome.tabs.query({});
    const tab = tabs.find((t) => (r.exactMatch ? t.url === r.tabUrl : (t.url ?? '').includes(r.tabUrl)));
    return { message: tab?.id ?? -1 };
  },
  tab_createTab: async () => ({ tabId: (await chrome.tabs.create({ active: true })).id, message: 'complete' }),
  tab_getActiveTabs: async () => ({
    message: JSON.stringify((await chrome.tabs.query({})).map((t) => ({ id: t.id, title: t.title, url: t.url }))),
  }),
  element_click: (r, tabId) => elementCall(r, tabId, 'click'),
  element_highlight: (r, tabId) => elementCall(r, tabId, 'highlight', r.duration_ms),
  element_getText: (r, tabId) => elementCall(r, tabId, 'text'),
  element_getProperty: (r, tabId) => elementCall(r, tabId, 'property', r.propertyName),
  element_sendKeys: (r, tabId) => elementCall(r, tabId, 'sendKeys', r.text),
  element_selectOption: (r, tabId) => elementCall(r, tabId, 'selectOption'),
  // 057's native reader indexes the ids by "0", "1", …; the web-host reader takes an array.
  element_getChildElements: (r, tabId, via) => elementIds(r, tabId, via, 'children'),
  element_all: (r, tabId, via) => elementIds(r, tabId, via, 'all'),
  element_getScreenPosition: (r, tabId) => elementCall(r, tabId, 'position'),
  element_custom: async (r, tabId) => {
    const frameId = r.frameId || 0;
    try {
      await inFrame(tabId, frameId, 'mark', r.elementId);
      const [x] = await inPage(tabId, [frameId], (member) => {
        const el = document.querySelector('[data-evvivio-call]');
        el.removeAttribute('data-evvivio-call');
        // The code is documented as a function of the element ("element => element.classList");
        // a statement ("element.focus();") is run as it stands; a bare member ("classList") is read from the element.
        let v;
        try { const f = new Function('element', 'return (' + member + ');')(el); v = typeof f === 'function' ? f(el) : f; }
        catch (e) { v = e instanceof SyntaxError ? new Function('element', member)(el) : new Function('el', 'return el.' + member)(el); }
        return v === undefined || v === null ? '' : typeof v === 'object' ? JSON.stringify(v) : String(v);
      }, [r.elementFunction]);
      return wrap(frameId, x.result);
    } catch (e) {
      return wrap(frameId, errorText(e));
    }
  },
  startEventCatcher: async () => {
    caughtEvents.length = 0;
    catchingEvents = true;
    await catchEverywhere(true);
    return { message: 'complete' };
  },
  checkForEvent: async () => ({ message: caughtEvents.shift() ?? 'event not fired' }),
  stopEventCatcher: async () => {
    catchingEvents = false;
    await catchEverywhere(false);
    return { message: 'complete' };
  },
};

async function elementIds(r, tabId, via, method) {
  const reply = await elementCall(r, tabId, method);
  const ids = reply.message.response;
  if (Array.isArray(ids)) {
    reply.message.response = !ids.length ? '-1' : via === 'native' ? Object.fromEntries(ids.map((id, i) => [String(i), id])) : ids;
  }
  return reply;
}

async function handle(r, via) {
  const handler = handlers[r && r.function];
  if (!handler) return { message: 'Unknown function: ' + (r && r.function) };
  let tabId = r.tabId;
  try {
    tabId = tabId || (await activeTab())?.id;
    return { tabId, ...(await handler(r, tabId, via)) };
  } catch (e) {
    return { tabId, message: errorText(e) };
  }
}

chrome.runtime.onMessage.addListener((m) => {
  if (m && m.evvEvent && catchingEvents) caughtEvents.push(m.evvEvent);
});
chrome.webNavigation.onCompleted.addListener((d) => {
  if (catchingEvents) inFrames(d.tabId, [d.frameId], 'catchEvents', [true]).catch(() => {});
});

// --- Native messaging (059): one request at a time, each answered in turn. ---
function connectNative() {
  const port = chrome.runtime.connectNative(NATIVE_HOST);
  port.onMessage.addListener(async (r) => port.postMessage(await handle(r, 'native')));
  port.onDisconnect.addListener(() => {
    console.warn('Native host disconnected:', chrome.runtime.lastError?.message);
    setTimeout(connectNative, 5000);
  });
}
connectNative();

// --- Web host (045): the robot opens the spinner page with "#" + base64 {arguments, id}; the
// tab showing it is bound to that robot instance. ---
let socket;
const bound = new Set();
const pending = [];

function sendToWebHost(text) {
  if (socket && socket.readyState === WebSocket.OPEN) socket.send(text);
  else pending.push(text);
}

function bindSpinnerTab(tab) {
  const url = tab.url || tab.pendingUrl || '';
  const hash = url.indexOf('#');
  if (!url.startsWith(SPINNER) || hash < 0) return;
  try {
    const id = JSON.parse(atob(url.slice(hash + 1).split(/\s/)[0])).id;
    if (!id || bound.has(id)) return;
    bound.add(id);
    sendToWebHost('#WaitStartBrowser#' + JSON.stringify([[id, String(tab.id)]]));
    sendToWebHost('#BindSocket#' + id);
  } catch (e) {
    console.warn('Not a robot launch page:', errorText(e));
  }
}

function connectWebHost() {
  socket = new WebSocket(WEB_HOST);
  socket.onopen = () => pending.splice(0).forEach((t) => socket.send(t));
  socket.onmessage = async (e) => {
    let r;
    try {
      r = JSON.parse(e.data);
    } catch {
      return;
    }
    const reply = await handle(r, 'web');
    socket.send(JSON.stringify(reply));
  };
  socket.onclose = () => setTimeout(connectWebHost, 3000);
}
connectWebHost();

chrome.tabs.onUpdated.addListener((id, info, tab) => bindSpinnerTab(tab));
chrome.tabs.query({}).then((tabs) => tabs.forEach(bindSpinnerTab));
