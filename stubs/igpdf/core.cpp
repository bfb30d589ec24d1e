// core.cpp - part of the stand-in for the vendor's IGPDF19nu.dll (see igpdf.h):
// shared helpers, error status, atoms, default graphic state, PDF engine registry, documents.
#include "igpdf.h"
#include <poppler/cpp/poppler-document.h>
#include <cmath>
#include <cstdlib>
#include <cstring>
#include <map>
#include <unordered_map>

// ---- helpers declared in igpdf.h

std::recursive_mutex& ig_mutex()
{
	static std::recursive_mutex m;
	return m;
}

struct IGError { int code = 0; std::string message; };
static thread_local IGError ig_error;

void ig_set_error(int code, const std::string& message)
{
	ig_error.code = code;
	ig_error.message = message;
}

void ig_clear_error()
{
	ig_error.code = 0;
	ig_error.message.clear();
}

int ig_out_string(const std::string& text, char* buf, int size)
{
	int needed = (int)text.size();
	if (buf)
	{
		int n = size < 0 ? 0 : (needed < size ? needed : size);
		while (n > 0 && n < needed && ((unsigned char)text[n] & 0xC0) == 0x80)
			n--;
		memcpy(buf, text.data(), n);
		buf[n] = 0;
	}
	return needed;
}

char* ig_malloc_string(const std::string& text)
{
	char* p = (char*)malloc(text.size() + 1);
	if (p)
	{
		memcpy(p, text.data(), text.size());
		p[text.size()] = 0;
	}
	return p;
}

static std::unordered_map<std::string, uintptr_t>& ig_atom_ids()
{
	static std::unordered_map<std::string, uintptr_t> ids;
	return ids;
}

static std::vector<std::string>& ig_atom_texts()
{
	static std::vector<std::string> texts;
	return texts;
}

void* ig_atom(const std::string& text)
{
	IG_LOCK;
	auto& ids = ig_atom_ids();
	auto it = ids.find(text);
	if (it != ids.end())
		return (void*)it->second;
	ig_atom_texts().push_back(text);
	uintptr_t id = ig_atom_texts().size();
	ids[text] = id;
	return (void*)id;
}

std::string ig_atom_text(void* atom)
{
	IG_LOCK;
	uintptr_t id = (uintptr_t)atom;
	auto& texts = ig_atom_texts();
	if (id == 0 || id > texts.size())
		return std::string();
	return texts[id - 1];
}

ASFixed ig_to_fixed(double value)
{
	if (std::isnan(value))
		return 0;
	double v = std::round(value * 65536.0);
	if (v >= 2147483647.0)
		return INT32_MAX;
	if (v <= -2147483648.0)
		return INT32_MIN;
	return (ASFixed)v;
}

double ig_from_fixed(ASFixed value)
{
	return value / 65536.0;
}

std::string ig_path(const char* path)
{
	std::string s = path ? path : "";
	for (char& c : s)
		if (c == '\\')
			c = '/';
	return s;
}

void ig_touch(const DocPtr& doc)
{
	if (!doc)
		return;
	doc->dirty = true;
	doc->rendered.reset();
}

CosHandle* ig_cos(const DocPtr& doc, QPDFObjectHandle obj)
{
	return new CosHandle{doc, obj};
}

DocState::~DocState()
{
	rendered.reset(); // poppler may point into bytes
	qpdf.reset();
}

// ---- error status, atoms, default graphic state

IG_EXPORT int CPDFBase_GetErrorStatus(void* anyHandle, char* msg, unsigned int len)
{
	(void)anyHandle; // any kind of handle: never dereferenced
	IG_LOCK;
	IG_TRY
	{
		ig_out_string(ig_error.message, msg, len > 0x7fffffffu ? 0x7fffffff : (int)len);
		return ig_error.code;
	}
	IG_CATCH(-1)
}

IG_EXPORT void CPDEGeneral_GetDefaultGState(IGGraphicStateData* gs)
{
	IG_LOCK;
	if (!gs)
		return;
	IG_TRY
	{
		memset(gs, 0, sizeof *gs);
		gs->fillColorSpace = ig_atom("DeviceGray");
		gs->strokeColorSpace = gs->fillColorSpace;
		gs->lineWidth = 0x10000;
		gs->miterLimit = 0xA0000;
		gs->flatness = 0x10000;
		gs->renderIntent = ig_atom("RelativeColorimetric");
	}
	IG_CATCH_VOID
}

IG_EXPORT void* AtomFromString(const char* s)
{
	IG_LOCK;
	if (!s)
		return (void*)-1;
	IG_TRY { return ig_atom(s); }
	IG_CATCH((void*)-1)
}

IG_EXPORT char* AtomGetString(void* atom)
{
	IG_LOCK;
	IG_TRY { return ig_malloc_string(ig_atom_text(atom)); }
	IG_CATCH(nullptr)
}

IG_EXPORT int CPDF_GetHostEncoding(void)
{
	IG_LOCK;
	return 65001;
}

// ---- PDF engine: a per-thread registry entry

struct PdfEngine
{
	int threadId = 0;
	int initCount = 0;
	std::map<int, std::string> paths;
};

IG_EXPORT void* CPDFEngine_Create(unsigned int majVer, int threadId)
{
	(void)majVer;
	IG_LOCK;
	IG_TRY
	{
		PdfEngine* e = new PdfEngine;
		e->threadId = threadId;
		return e;
	}
	IG_CATCH(nullptr)
}

IG_EXPORT void CPDFEngine_AddResourcePath(void* e, int index, const char* path)
{
	IG_LOCK;
	if (!e)
		return;
	IG_TRY { ((PdfEngine*)e)->paths[index] = ig_path(path); }
	IG_CATCH_VOID
}

IG_EXPORT void CPDFEngine_InitializePDF(void* e)
{
	IG_LOCK;
	if (e)
		((PdfEngine*)e)->initCount++;
}

IG_EXPORT void CPDFEngine_TerminatePDF(void* e)
{
	IG_LOCK;
	if (e && ((PdfEngine*)e)->initCount > 0)
		((PdfEngine*)e)->initCount--;
}

IG_EXPORT int CPDFEngine_GetInitCount(void* e)
{
	IG_LOCK;
	return e ? ((PdfEngine*)e)->initCount : 0;
}

IG_EXPORT int CPDFEngine_GetThreadID(void* e)
{
	IG_LOCK;
	return e ? ((PdfEngine*)e)->threadId : 0;
}

IG_EXPORT void* CPDFEngine_Delete(void* e)
{
	IG_LOCK;
	delete (PdfEngine*)e;
	return nullptr;
}

// ---- documents

IG_EXPORT void* CPDDoc_OpenFromBuffer(const unsigned char* data, int length, const char* password)
{
	IG_LOCK;
	IG_TRY
	{
		if (!data || length <= 0)
		{
			ig_set_error(-1, "no document data");
			return nullptr;
		}
		DocPtr doc = std::make_shared<DocState>();
		doc->bytes.assign((const char*)data, (size_t)length);
		doc->qpdf = std::make_shared<QPDF>();
		doc->qpdf->setSuppressWarnings(true);
		doc->qpdf->setImmediateCopyFrom(true); // streams copied into another document take their data now, not from bytes later
		doc->qpdf->processMemoryFile("document", doc->bytes.data(), doc->bytes.size(), password);
		doc->qpdf->getAllPages(); // reads the page tree now, so a broken one fails here
		return new DocHandle{doc};
	}
	IG_CATCH(nullptr)
}

IG_EXPORT int CPDDoc_GetNumPages(void* doc)
{
	IG_LOCK;
	DocHandle* d = (DocHandle*)doc;
	if (!d || !d->doc || !d->doc->qpdf)
		return 0;
	IG_TRY { return (int)d->doc->qpdf->getAllPages().size(); }
	IG_CATCH(0)
}

IG_EXPORT void CPDDoc_Delete(void* doc)
{
	IG_LOCK;
	delete (DocHandle*)doc;
}
